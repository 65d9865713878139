using System;
using System.Collections.Generic;

namespace FenroRen
{
  // ********************************************************************
  // PrgArguments Processing Class.
  // 
  //   This class need the "System.Collections.Generic" namespace ("using System.Collections.Generic;")
  //
  // EXAMPLE: Run program with: prgname.exe /debug /test:"Param_Value" /h
  //      - Result: In "myArguments.Arguments" Hashtable/Dictionary the following index/values will be added:
  //                - "arg_key = /debug     , value = "" "
  //                - "arg_key = /test       , value = "Param_Value" "
  //                - "arg_key = /h         , value = "" "
  // ********************************************************************
  public class PrgArguments
  {
    public Dictionary<string, string> Arguments = new Dictionary<string, string>();
    public string ArgumentStr = String.Empty;

    public PrgArguments(string[] args)
    {
      // Get argument string.
      string tmpArgStr = String.Join(" ", args);

      // Split arguments into Key/Value Pairs by "/" delimiter.
      char[] delimiters = new char[] { '/' };
      // Joining then splitting on '/' means any '/' inside a value, such as a forward-slash path,
      // also starts a new argument; RemoveEmptyEntries drops the empty piece before the first '/'.
      string[] arguments = tmpArgStr.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

      // Splits arguments into Arry of Key/Value Strings for Hash Table/Dictionary.
      string[] tmpArgumentString = new string[arguments.Length];
      for (int i = 0; i < arguments.Length; ++i)
      {
        // Only the first ':' separates key from value; later pieces are rejoined below, so
        // "/targetdir:C:\x" gives key "targetdir" and value "C:\x".
        string[] parts = arguments[i].Split(':');
        string tmpArgKey = String.Empty;
        string tmpArgValue = String.Empty;

        if (parts.Length >= 2) // EXAMPLE: "/filter:*"
        {
          // Whitespace left by the join of args is trimmed from the key and from the outer ends of
          // the value only.
          parts[0] = parts[0].TrimStart(null);
          parts[0] = parts[0].TrimEnd(null);

          parts[1] = parts[1].TrimStart(null);
          // Trims the last piece rather than parts[1], so with several pieces the inner ones keep
          // their spaces.
          parts[parts.Length-1] = parts[parts.Length - 1].TrimEnd(null);

          arguments[i] = parts[0];
          tmpArgKey = parts[0]; // arg_key

          tmpArgValue = String.Empty;

          for (int p = 1; p < parts.Length; ++p)
          {
            arguments[i] += ":" + parts[p];

            // The first piece is added without a leading ':', so pieces "C", "\x" give the value
            // "C:\x".
            tmpArgValue = tmpArgValue + ((p == 1) ? "" : ":") + parts[p];
          }
        }
        else if (parts.Length == 1) // EXAMPLE: /filter
        {
          // Whitespace left by the join of args is trimmed from a key given without ':', so it
          // matches the name in lookups.
          tmpArgKey = parts[0].Trim();
          tmpArgValue = String.Empty;
        }

        // Add throws ArgumentException when the same key is given twice with the same case.
        Arguments.Add(tmpArgKey, tmpArgValue);
        // Keys are stored without the leading '/', so lookups use names like "mode".
        tmpArgumentString[i] = "/" + arguments[i];
      }

      ArgumentStr = String.Join(" ", tmpArgumentString);
    }

    public string GetArgumentValue(string argName)
    {
      string tmpArgValue = String.Empty;

      foreach (KeyValuePair<string, string> item in Arguments)
      {
        // Keys compare case-insensitively, so the first match in dictionary order wins when keys
        // differ only by case.
        if (item.Key.ToLower() == argName.ToLower())
        {
          tmpArgValue = item.Value;
          break;
        }
      }

      return tmpArgValue;
    }

    public bool DoArgumentNameExists(string argName)
    {
      bool tmpReturn = false;

      foreach (KeyValuePair<string, string> item in Arguments)
      {
        if (item.Key.ToLower() == argName.ToLower())
        {
          tmpReturn = true;
          break;
        }
      }

      return tmpReturn;
    }

    /// <summary>
    /// Present without a value, or with "1"/"true", gives true; "0"/"false" gives false; absent
    /// gives false; any other value counts as present and gives true.
    /// </summary>
    public bool GetArgumentFlag(string argName)
    {
      bool tmpReturn = false;

      foreach (KeyValuePair<string, string> item in Arguments)
      {
        if (item.Key.ToLower() == argName.ToLower())
        {
          tmpReturn = true; // Argument found.

          if (String.IsNullOrEmpty(item.Value))
          {
            break;
          }
          else if ((item.Value.Equals("1")) || (item.Value.ToLower().Equals("true")))
          {
            tmpReturn = true;
            break;
          }
          else if ((item.Value.Equals("0")) || (item.Value.ToLower().Equals("false")))
          {
            tmpReturn = false;
            break;
          }
          else
          {
            break;
          }
        }
      }

      return tmpReturn;
    }
  }
}
