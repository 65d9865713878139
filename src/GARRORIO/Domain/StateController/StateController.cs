using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;
using System.Collections;
using GARRORIO.Interfaces.Info.JobSchedule;
using GARRORIO.Interface.Common;

/// The purpose of this class it to contain the information gathered during the steps of the resgistration process
namespace GARRORIO.Domain.StateController
{
  /// <summary>
  /// A typed front for the GARRORIOState store: every property reads and writes one entry keyed by the
  /// name of a StateTypes member.
  /// </summary>
  public class StateController: IStateController
  {
    /// <summary>
    /// Reffers to the state used during runtime
    /// </summary>
    private GARRORIOState _state;

    /// <summary>
    /// Constructor of the StateController.
    /// Instantiates an internal state to be availble later
    /// </summary>
    /// <param name="state"></param>
    public StateController(GARRORIOState state)
    {
      // The state is shared, not copied, so values set through this controller are seen by
      // everyone holding the same GARRORIOState.
      this._state = state;
    }

    /// <summary>
    /// Internal property for state
    /// 
    /// Used by specific Plugin to get access to the current
    /// Actual state that the system is in.
    /// </summary>
    public GARRORIOState State
    {
      get
      {
        return this._state;
      }
    }

    /// <summary>
    /// Property for SQLServerInfo
    /// </summary>
    public ISQLServerInfo SQLServerInfo
    {
      get
      {
        // The "as" cast returns null both when nothing has been stored yet and when the entry
        // holds an object of another type.
        return this._state[StateTypes.SQLServerInfo.ToString()] as ISQLServerInfo;
      }
      set
      {
        this._state[StateTypes.SQLServerInfo.ToString()] = value;
      }
    }

    /// <summary>
    /// Property for DataWarehouseInfo
    /// </summary>
    public IDataWarehouseInfo DataWarehouseInfo
    {
      get
      {
        return this._state[StateTypes.DataWarehouseInfo.ToString()] as IDataWarehouseInfo;
      }
      set
      {
        this._state[StateTypes.DataWarehouseInfo.ToString()] = value;
      }
    }

    /// <summary>
    /// Property for PluginsInfo
    /// </summary>
    public IChosenPluginInfos ChosenPluginInfos
    {
      get
      {
        return this._state[StateTypes.ChosenPluginInfos.ToString()] as IChosenPluginInfos;
      }
      set
      {
        this._state[StateTypes.ChosenPluginInfos.ToString()] = value;
      }
    }

    /// <summary>
    /// Property for UsersInfo
    /// </summary>
    public IUsersInfo UsersInfo
    {
      get
      {
        return this._state[StateTypes.UsersInfo.ToString()] as IUsersInfo;
      }
      set
      {
        this._state[StateTypes.UsersInfo.ToString()] = value;
      }
    }


    /// <summary>
    /// Property for JobScheduleEDVInfo
    /// </summary>
    public IJobScheduleInfo JobEDVScheduleInfo
    {
      get
      {
        // The EDV and DM schedules use separate keys, so each can hold its own IJobScheduleInfo
        // even though both have the same type.
        return this._state[StateTypes.JobEDVScheduleInfo.ToString()] as IJobScheduleInfo;
      }
      set
      {
        this._state[StateTypes.JobEDVScheduleInfo.ToString()] = value;
      }
    }


    /// <summary>
    /// Property for JobScheduleDMInfo
    /// </summary>
    public IJobScheduleInfo JobDMScheduleInfo
		{
			get
			{
				return this._state[StateTypes.JobDMScheduleInfo.ToString()] as IJobScheduleInfo;
			}
			set
			{
				this._state[StateTypes.JobDMScheduleInfo.ToString()] = value;
			}
		}


		/// <summary>
    /// Property for DataSetSourcesInfo
    /// </summary>
    public IChosenDataSetSourcesInfos ChosenDataSetSourcesInfos
    {
      get
      {
        return this._state[StateTypes.ChosenDataSetSourcesInfos.ToString()] as IChosenDataSetSourcesInfos;
      }
      set
      {
        this._state[StateTypes.ChosenDataSetSourcesInfos.ToString()] = value;
      }
    }

    /// <summary>
    /// Property for SQLServerList
    /// </summary>
    public IList SQLServerList
    {
      get
      {
        return this._state[StateTypes.SQLServerList.ToString()] as IList;
      }
      set
      {
        this._state[StateTypes.SQLServerList.ToString()] = value;
      }
    }

    /// <summary>
    /// Property for RunResult
    /// </summary>
    public GARRORIORunResult RunResult
    {
      get
      {
        // Stored under StateTypes.GARRORIORunResult, which is named differently from this property.
        return this._state[StateTypes.GARRORIORunResult.ToString()] as GARRORIORunResult;
      }
      set
      {
        this._state[StateTypes.GARRORIORunResult.ToString()] = value;
      }
    }

    /// <summary>
    /// Property for WindowsUserList
    /// </summary>
    public IList WindowsUserList
    {
      get
      {
        return this._state[StateTypes.WindowsUserList.ToString()] as IList;
      }
      set
      {
        this._state[StateTypes.WindowsUserList.ToString()] = value;
      }
    }

    /// <summary>
    /// Property for EDVPluginList
    /// </summary>
    public IList EDVPluginList
    {
      get
      {
        return this._state[StateTypes.EDVPluginList.ToString()] as IList;
      }
      set
      {
        this._state[StateTypes.EDVPluginList.ToString()] = value;
      }
    }

   
  }
}
