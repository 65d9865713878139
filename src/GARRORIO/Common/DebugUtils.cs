/*
 * Turns a StackTrace into readable text with one line per frame: a tab and "at", the declaring
 * type's namespace and name, the method name and its parameter list, then the source file and line
 * when the frame carries them. Frames are joined with the platform newline, and no newline follows
 * the last frame.
 */
using System.Diagnostics;

namespace GARRORIO.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Windows.Forms;

    using Logging;

    using Exceptions;
    using System.Reflection;

    internal class DebugUtils
    {
        /// <summary>
        /// Formatterer StackTrace til en string
        /// </summary>
        /// <param name="stackTrace">Stack trace som skal formatteres</param>
        /// <returns>string</returns>
        public string GetStackTraceWithSourceInfo(StackTrace stackTrace)
        {
            string At = "\tat ";
            string unknownType = "<UnknownType>";
            string newLine = System.Environment.NewLine;
            System.Text.StringBuilder stb = new System.Text.StringBuilder(255);
            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                StackFrame sf = stackTrace.GetFrame(i);
                stb.Append(At);
                System.Reflection.MethodBase method = sf.GetMethod();
                // DeclaringType can be null for a method not declared on a type, and then the
                // frame shows only the method name, e.g. "\tat Foo()".
                Type type = method.DeclaringType;

                if (type != null)
                {
                    string nspace = type.Namespace;
                    if (nspace != null)
                    {
                        stb.Append(nspace);

                        if (stb != null)
                        {
                            stb.Append(".");
                        }
                    }

                    stb.Append(type.Name);
                    stb.Append(".");
                }
                stb.Append(method.Name);
                stb.Append("(");
                ParameterInfo[] pi = method.GetParameters();
                for (int j = 0; j < pi.Length; j++)
                {
                    string typeName = unknownType;
                    if (pi[j].ParameterType != null)
                    {
                        typeName = pi[j].ParameterType.Name;
                    }

                    // Each parameter shows its short type name and its own name, with ", " only
                    // after the first one, so Run(int count, string name) renders as "Run(Int32
                    // count, String name)".
                    stb.Append((j == 0 ? "" : ", ") + typeName + " " + pi[j].Name);
                }
                stb.Append(")");

                // An IL offset of -1 means the offset is unknown. File and line are also skipped
                // when the file name is null, as happens when no source information is available
                // for the frame.
                if (sf.GetILOffset() != -1)
                {
                    string fileName = sf.GetFileName();
                    if (fileName != null)
                    {
                        stb.Append("\tin " + fileName + ": line " + sf.GetFileLineNumber());
                    }
                }
                
                if (i != stackTrace.FrameCount - 1)
                {
                    stb.Append(newLine);
                }
            }

            return stb.ToString();
        }
    }
}
