using System;
using GARRORIO.Interfaces.Info.JobSchedule;
using GARRORIO.Common;

namespace GARRORIO.Domain.InfoClasses.JobSchedule
{
	/// <summary>
	/// GARRORIO class - planlagte knapper (update frequency - run daily)
	/// </summary>
	[Serializable]
	public class JobScheduleDailyFrequencyInfo : IJobScheduleDailyFrequencyInfo
	{
        /// <summary>
        /// Determines wether the job is to run using a start every
        /// sub frequency
        /// </summary>
		bool _useStartEach;

        /// <summary>
        /// The start time of the job, default 2am
        /// </summary>
        private DateTime _startTime;

        /// <summary>
        /// The start frequency
        /// </summary>
        private int _startEachFrequency;

        /// <summary>
        /// The type used when making start each occur
        /// </summary>
        private JobScheduleDailyUpdateFrequency _startEachFrequencyType;

        /// <summary>
        /// The time to start the job the first time.
        /// </summary>
        private DateTime _startEachStartTime;

        /// <summary>
        /// The time to stop reoccuring from
        /// </summary>
        private DateTime _startEachEndTime;

		/// <summary>
		/// The times are built from today's date; only the time of day is meant to matter, but the
		/// date part is today at construction.
		/// </summary>
		public JobScheduleDailyFrequencyInfo()
		{
			_useStartEach = false;

            // Default single start at 02:00.
            this._startTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day,2,0,0) ;
			// When UseOccursEach is on, the default is once every 1 hour.
			this._startEachFrequency = 1;
			this._startEachFrequencyType = JobScheduleDailyUpdateFrequency.Hour;
			// The repeat window defaults to the whole day, 00:00 to 23:59.
			this._startEachStartTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day,0,0,0) ;
			this._startEachEndTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day,23,59,0) ;
		}

		#region Properties
        #region IJobScheduleDailyFrequencyInfo Members

		public bool UseOccursEach 
		{
			get { return this._useStartEach; }
			set {this._useStartEach = value; }
		}
		
		public DateTime StartTime 
		{
			get { return this._startTime; }
			set { this._startTime = value; }
		}
		
		public int StartEachFrequency 
		{
			get { return this._startEachFrequency; }
			set { this._startEachFrequency = value; }
		}
		
		public JobScheduleDailyUpdateFrequency StartEachFrequencyType 
		{
			get { return this._startEachFrequencyType; }
			set { this._startEachFrequencyType = value; }
		}
		
		public DateTime StartEachStartTime 
		{
			get { return this._startEachStartTime; }
			set { this._startEachStartTime = value; }
		}
		
		public DateTime StartEachEndTime 
		{
          get { return this._startEachEndTime; }
          set { this._startEachEndTime = value; }
		}

        #endregion
		#endregion
	}
    

}
