/*
 * Holds a list of data warehouse users and offers filtering and removal by user type.
 */
using System;
using GARRORIO.Framework.Interface;
using System.Collections;
using GARRORIO.Framework.Common;
using GARRORIO.Common;

namespace GARRORIO.Domain.InfoClasses
{
  [Serializable]
  public class UsersInfo : IUsersInfo
  {
    private IList _lstUsers;

    public UsersInfo()
    {
      _lstUsers = new ArrayList();
    }

    #region IUsersInfo Members

    public IList Users
    {
      get
      {
        return _lstUsers;
      }
      set
      {
        _lstUsers = value;
      }
    }

    /// <summary>
    /// Builds a new list of the users whose UserType matches and sorts it by FullName, ignoring
    /// case. The stored list is left untouched.
    /// </summary>
    public IList GetSpecificTypeUsers(DatawareHouseUserType UserType)
    {
      ArrayList arrList = new ArrayList();
      foreach(IDataWarehouseUserInfo dWUserInfo in _lstUsers)
      {
        if (dWUserInfo.UserType == UserType)
        {
          arrList.Add(dWUserInfo);
        }
      }

      // Sort the userlist by insert IIComparer
      IComparer myComparer = new IDataWarehouseUserInfoCompareClass();
      arrList.Sort(myComparer);
      return arrList;
    }

    /// <summary>
    /// Enumerates the original list while removing from a copy, because removing from _lstUsers
    /// during its own enumeration would make the enumerator throw. Every matching occurrence
    /// triggers one Remove, so duplicates all go. _lstUsers is then replaced, so anyone still
    /// holding the old list does not see the removal.
    /// </summary>
    public void DeletetSpecificTypeUsers(DatawareHouseUserType UserType)
    {
      IList newList = new ArrayList(_lstUsers);
      foreach(IDataWarehouseUserInfo dWUserInfo in _lstUsers)
      {
        if (dWUserInfo.UserType == UserType)
        {
          newList.Remove(dWUserInfo);
        }
      }
      _lstUsers = newList;
    }


    // SortClass
    public class IDataWarehouseUserInfoCompareClass: IComparer  {
      /// <summary>
      /// Casts both arguments, so every compared item must implement IDataWarehouseUserInfo. The
      /// comparison ignores case using the current culture.
      /// </summary>
      int IComparer.Compare( Object x, Object y  ) {
        return( (new CaseInsensitiveComparer()).Compare( ((IDataWarehouseUserInfo)x).FullName, ((IDataWarehouseUserInfo)y).FullName) );
      }
    }

    #endregion
  }
}
