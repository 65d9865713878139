using System;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Common;

namespace GARRORIO.Domain.InfoClasses
{
  /// <summary>
  /// Denne klasse indeholde information omkring en enkelt rule
  /// </summary>
  [Serializable]
  public class RoleInfo : IRoleInfo
  {
    #region Privates

    private string _nativeRoleTitle;

    /// <summary>
    /// Prefix that marks a role name as native; the displayed title is the native name without it.
    /// </summary>
    private const string DATAWAREHOUSE_USER_ROLE_PREFIX = "dv_";

    #endregion 

    /// <summary>
    /// Even an empty role gets the prefix, so NativeRoleTitle is "dv_" and Title is "".
    /// </summary>
    public RoleInfo()
    {
      _nativeRoleTitle = GenerateNativeRoleTitle("");
    }

    public RoleInfo(string nativeRoleTitle)
    {
      _nativeRoleTitle = GenerateNativeRoleTitle(nativeRoleTitle);
    }

    /// <summary>
    /// Denne property returner roletitlen for den pågældende rule
    /// 
    /// Titlen er den variant der bliver vist til brugeren,
    /// der bliver skrevet DATAWAREHOUSE_USER_ROLE_PREFIX med sack. i NativeRoleTitle - Med andre ord bliver den UDV min_rolle til dv_min_rolle
    /// </summary>
    public string Title
    {
      get
      {
        // The prefix is only stripped once, e.g. "dv_dv_x" shows as "dv_x".
        if (_nativeRoleTitle.StartsWith(DATAWAREHOUSE_USER_ROLE_PREFIX))
        {
          return _nativeRoleTitle.Substring(DATAWAREHOUSE_USER_ROLE_PREFIX.Length,_nativeRoleTitle.Length-DATAWAREHOUSE_USER_ROLE_PREFIX.Length);
        }
        return _nativeRoleTitle;
      }
    }

    /// <summary>
    /// Denne property returner eller sætter roletitlen for den pågældende rule
    /// 
    /// Titlen er den variant der bruges internt af systemet,
    /// der bliver tilføjet DATAWAREHOUSE_USER_ROLE_PREFIX med sack. i NativeRoleTitle - USER minrolle => dv_minrolle
    /// </summary>
    public string NativeRoleTitle
    {
      get
      {
        // The stored value already carries the prefix, so this only adds it if the field was
        // changed some other way.
        return GenerateNativeRoleTitle(_nativeRoleTitle);
      }
      set
      {
        _nativeRoleTitle = GenerateNativeRoleTitle(value);
      }
    }

    public override string ToString()
    {
      return Title;
    }

    /// <summary>
    /// Adds "dv_" only when it is missing, so "x" and "dv_x" both give "dv_x". The check is case
    /// sensitive, and a null argument throws.
    /// </summary>
    public static string GenerateNativeRoleTitle(string roleTitle)
    {
      string ret;

      if (roleTitle.StartsWith(DATAWAREHOUSE_USER_ROLE_PREFIX))
      {
        ret = roleTitle;
      }
      else
      {
        ret = DATAWAREHOUSE_USER_ROLE_PREFIX + roleTitle;
      }

      return ret;
    }
  }
}
