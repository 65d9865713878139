/*
 * Passes the command-line arguments to RunMain and returns its result as the exit code.
 */
using TelraDex;
using GARRORIO.Framework.Classes;

namespace LorroLor
{
    class Program
    {
        static int Main(string[] args)
        {
            return UtilityProgram<SSASCubeUtils>.RunMain(args);
        }
    }
}
