using System;
using System.Collections.Generic;

namespace GARRORIO.Wizard
{
    /// <summary>
    /// Kommandolinjens argumenter i formen "-nøgle værdi"; en nøgle uden værdi (f.eks. "-?") har
    /// værdien "true". En nøgle, der ikke er angivet, giver null.
    /// </summary>
    public class Arguments
    {
        private Dictionary<string, string> _arguments = new Dictionary<string, string>();

        public Arguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-") && args[i].Length > 1)
                {
                    string key = args[i].Substring(1);
                    if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                    {
                        _arguments[key] = args[++i];
                    }
                    else
                    {
                        _arguments[key] = "true";
                    }
                }
            }
        }

        public string this[string key]
        {
            get
            {
                string value;
                return _arguments.TryGetValue(key, out value) ? value : null;
            }
        }

        public ICollection<string> Keys
        {
            get { return _arguments.Keys; }
        }
    }
}
