using System.Linq;
using TelraDex;
using DorveTix.SSAS;
using GARRORIO.Framework.Classes;

namespace LorroLor
{
    class Program
    {
        static int Main(string[] args)
        {
            // SSASUtils' egne tilstande (/backup, /listdatabases, /xmlfile:, /cubedatabasename:) køres
            // direkte mod SSAS-serveren, uden EDV'en.
            string[] ssasModes = { "/backup", "/listdatabases", "/xmlfile", "/cubedatabasename" };
            if (args.Any(a => ssasModes.Contains(a.Split(':')[0].ToLower())))
            {
                return new SSASUtils().Run(args);
            }
            // Main's return value becomes the process exit code seen by callers.
            return UtilityProgram<SSASCubeUtils>.RunMain(args);
        }
    }
}
