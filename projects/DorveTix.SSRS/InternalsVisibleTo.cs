// PriviLin's ZenraRel.SSRSUtils uses ZenraRel.SQLHelper (ZenraRel/SSRSHelper.cs), which is internal to this assembly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PriviLin")]
