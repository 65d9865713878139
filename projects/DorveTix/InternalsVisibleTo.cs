// PriteTec.ParsingUtil (internal) is used by DorveTix.SSRS's rdlHelper.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DorveTix.SSRS")]
