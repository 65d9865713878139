/*
 * Describes one data warehouse user: login and full name, user type, a list of roles and an
 * optional SQL server reference. The constructors differ only in what they fill in: the names,
 * which become empty strings when only a type is given, and the server, which is otherwise null.
 * Each constructor starts with an empty role list. RolesString and UserTypeTitle are computed on
 * every read from the role list and the user type, so they follow later changes.
 */
using System;
using GARRORIO.Framework.Interface;
using System.Collections;
using GARRORIO.Framework.Common;
using GARRORIO.Common;

namespace GARRORIO.Domain.InfoClasses
{
  [Serializable]
  public class DataWarehouseUserInfo : IDataWarehouseUserInfo
  {
    private string _loginName;
    private string _fullName;
    private DatawareHouseUserType _userType;
    private IList _lstRoles;
    private ISQLServerInfo _SQLServerInfo;

    private const char CONTROL_TEXT_DELIMITER = ',';

    public DataWarehouseUserInfo(string fullName, string loginName, DatawareHouseUserType userType)
    {
      _loginName = loginName;
      _fullName = fullName;
      _userType = userType;
      _lstRoles = new ArrayList();
      _SQLServerInfo = null;
    }

    public DataWarehouseUserInfo(string fullName, string loginName, DatawareHouseUserType userType,ISQLServerInfo SQLServerInfo)
    {
      _loginName = loginName;
      _fullName = fullName;
      _userType = userType;
      _lstRoles = new ArrayList();
      _SQLServerInfo = SQLServerInfo;
    }

    public DataWarehouseUserInfo(DatawareHouseUserType userType)
    {
      _loginName = "";
      _fullName = "";
      _userType = userType;
      _lstRoles = new ArrayList();
      _SQLServerInfo = null;
    }

    #region IDataWarehouseUserInfo Members

    public string LoginName
    {
      get
      {
        return _loginName;
      }
      set
      {
        _loginName = value;
      }
    }

    public string FullName
    {
      get
      {
        return _fullName;
      }
      set
      {
        _fullName = value;
      }
    }

    public DatawareHouseUserType UserType
    {
      get
      {
        return _userType;
      }
      set
      {
        _userType = value;
      }
    }

    public string UserTypeTitle
    {
        get
        {
          return GARRORIO.Common.Translate.TranslateEnum(_userType);
        }
    }

    public IList Roles
    {
      get
      {
        return _lstRoles;
      }
      set
      {
        _lstRoles = value;
      }
    }

    /// <summary>
    /// Joins the role titles with commas, then cuts the trailing comma at its last index; roles
    /// titled a and b give "a,b," and then "a,b". An empty or null role list yields an empty
    /// string.
    /// </summary>
    public string RolesString
    {
      get
      {
        string sRoles = "" ;
        if (_lstRoles != null)
        {
          // The foreach casts each element, so every item in Roles must implement IRoleInfo.
          foreach (IRoleInfo ri in _lstRoles)
          {
            if (ri.Title == ri.Title)
            {
              sRoles += ri.Title + CONTROL_TEXT_DELIMITER;
            }
          }
          // remove superfluous delimiter
          if (sRoles.LastIndexOf(CONTROL_TEXT_DELIMITER) > -1)
          {
            sRoles = sRoles.Substring(0, sRoles.LastIndexOf(CONTROL_TEXT_DELIMITER));
          }
        }
        return sRoles;
      }
    }

    public ISQLServerInfo SQLServerInfo
    {
      get
      {
        return _SQLServerInfo;
      }
      set
      {
        _SQLServerInfo = value;
      }
    }

    #endregion
  }
}
