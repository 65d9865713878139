using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace GARRORIO.Common.Logging
{
    /// <summary>
    /// The process, thread and module details that a log entry records, taken from the runtime so
    /// they work on every platform.
    /// </summary>
    internal static class NativeMethods
    {
        public static int GetCurrentProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }

        public static int GetCurrentThreadId()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Only the running program's own module is asked for, so the handle is not needed.
        /// </summary>
        public static IntPtr GetModuleHandle(string moduleName)
        {
            return IntPtr.Zero;
        }

        public static int GetModuleFileName(IntPtr module, StringBuilder fileName, int size)
        {
            string name = Process.GetCurrentProcess().MainModule.FileName;
            fileName.Append(name.Length > size ? name.Substring(0, size) : name);
            return fileName.Length;
        }
    }
}
