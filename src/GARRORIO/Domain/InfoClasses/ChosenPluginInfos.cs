/*
 * Keeps the chosen plugin infos in a PluginInfoList and looks one up by its identity name.
 */
using System;
using GARRORIO.Framework;
using GARRORIO.Framework.Interface;


namespace GARRORIO.Domain.InfoClasses
{
  /// <summary>
  /// Summary description for ChosenPluginInfos.
  /// </summary>
  [Serializable]
  public class ChosenPluginInfos : IChosenPluginInfos
  {
    private PluginInfoList _lstChosenPluginInfos;

    public ChosenPluginInfos()
    {
      _lstChosenPluginInfos = new PluginInfoList();
    }

    #region IChosenPluginInfos Members


    public PluginInfoList ChosenPluginInfosAll
    {
      get
      {
        return this._lstChosenPluginInfos;
      }
      set
      {
        _lstChosenPluginInfos = value;
      }
    }

    /// <summary>
    /// Scans the whole list without stopping, so when several entries share the name, the last one
    /// is returned. Returns null when nothing matches or the list is null. The string comparison is
    /// ordinal and case-sensitive.
    /// </summary>
    public ILDVPluginInfo GetSpecificPluginInfo(string pluginIdentityName)
    {
      ILDVPluginInfo ret = null;
      if (_lstChosenPluginInfos != null)
      {
        foreach (ILDVPluginInfo pi in _lstChosenPluginInfos)
        {
          if (pi.IdentityName == pluginIdentityName)
          {
            ret = pi;
          }
        }
      }
      return ret;
    }
    #endregion
  }
}
