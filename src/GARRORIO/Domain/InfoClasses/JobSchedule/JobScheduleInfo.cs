using System;
using GARRORIO.Interfaces.Info.JobSchedule;
using GARRORIO.Common;

namespace GARRORIO.Domain.InfoClasses.JobSchedule
{
	/// <summary>
	/// Summary description for CoreJobScheduleInfo.
	/// </summary>
	[Serializable]
  public class JobScheduleInfo : IJobScheduleInfo, System.ICloneable
	{
        /// <summary>
        /// Contains information about how often the update should occur
        /// </summary>
        private IJobScheduleUpdateFrequencyInfo  _updateFrequency;

        /// <summary>
        /// Contains information if the job is to run on a daily basis
        /// </summary>
        private IJobScheduleDailyFrequencyInfo _dailyFrequency;

        /// <summary>
        /// Information how long the schedule will be made to exist
        /// </summary>
        private IJobScheduleDurationInfo _duration;

        /// <summary>
        /// Determines wether this job should be started now asynkronously
        /// Usefull if information is required before any scheduled job is executed
        /// </summary>
        private bool _runNow;

        /// <summary>
        /// Holds the id of the job in the target system.
        /// This might include the sql server agenttable.
        /// </summary>
        private string _jobId;

        /// <summary>
        /// The level for which this job schdeule is specified
        /// </summary>
        private JobScheduleLevel _level;

        /// <summary>
        /// Starts at DateTime.MinValue; the constructor does not set it.
        /// </summary>
        public DateTime NextRunTime { get; set; }

        public bool Enabled { get; set; }

        public bool Exists { get; set; }

        #region Constructor
        /// <summary>
        /// Default schedule: daily, at 02:00, from today with no end date, global level, not run
        /// now. JobId starts null.
        /// </summary>
        public JobScheduleInfo()
		{
			this._updateFrequency = new JobScheduleUpdateFrequencyInfo();
			this._dailyFrequency = new JobScheduleDailyFrequencyInfo();
			this._duration = new JobScheduleDurationInfo(); 
			this._runNow = false;

			this._level = JobScheduleLevel.Global;
            // Marks that the job has not yet been seen in the target system.
            this.Exists = false;
        }
        #endregion

        #region Properties
        public IJobScheduleUpdateFrequencyInfo UpdateFrequency 
		{
			get { return this._updateFrequency; }
			set { this._updateFrequency  = value; }
		}
		
		public IJobScheduleDailyFrequencyInfo DailyFrequency 
		{
			get { return this._dailyFrequency; }
			set { this._dailyFrequency  = value; }
		}
		
		public IJobScheduleDurationInfo Duration 
		{
			get { return this._duration; }
			set { this._duration  = value; }
		}

		public bool RunNow 
		{
			get { return this._runNow; }
			set { this._runNow   = value; }
		}

        public String JobId
        {
		    get { return this._jobId; }
		    set { this._jobId = value; }
        }

		public JobScheduleLevel Level 
		{
			get { return this._level; }
			set { this._level   = value; }
		}
		#endregion



    #region ICloneable Members

	    /// <summary>
	    /// Shallow copy: the clone shares the same frequency, daily and duration objects, so
	    /// editing one of them in the clone also changes the original.
	    /// </summary>
	    public object Clone()
        {
            return this.MemberwiseClone();
        }
      #endregion
  }
}
