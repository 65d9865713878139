// DorveTix.SSRS's rdlHelper uses PriteTec.ParsingUtil (023), which is internal to this assembly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DorveTix.SSRS")]
