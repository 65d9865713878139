using System;
using GARRORIO.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Domain.InfoClasses.JobSchedule
{
	/// <summary>
	/// GARRORIO class - planlagte knapper (update frequency)
	/// </summary>
	[Serializable]
	public class JobScheduleUpdateFrequencyInfo : IJobScheduleUpdateFrequencyInfo
	{
        /// <summary>
        /// reference to an instance holding the specific
        /// information regarding a once occuring task
        /// </summary>
        private IJobScheduleUccursOnceInfo _scheduleUccursOnceInfo;

        /// <summary>
        /// reference to an instance holding the specific
        /// information regarding a daily occuring task
        /// </summary>
        private IJobScheduleUccursDailyInfo _scheduleUccursDailyInfo;
        
        /// <summary>
        /// reference to an instance holding the specific
        /// information regarding a weekly occuring task
        /// </summary>
        private IJobScheduleUccursWeeklyInfo _scheduleUccursWeeklyInfo;

        /// <summary>
        /// reference to an instance holding the specific
        /// information regarding a monthly occuring task
        /// </summary>
        private IJobScheduleUccursMonthlyInfo _scheduleUccursMonthlyInfo;

        /// <summary>
        /// The update frequency the task should be held under
        /// </summary>
        private JobScheduleUpdateFrequency _updateFrequency;

		/// <summary>
		/// All four occurrence objects are created up front so switching UpdateFrequency never
		/// finds a null sub-object. Only the one matching UpdateFrequency is in use; the default is
		/// Daily.
		/// </summary>
		public JobScheduleUpdateFrequencyInfo()
		{
            this._scheduleUccursOnceInfo = new GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency.JobScheduleUccursOnceInfo();
            this._scheduleUccursDailyInfo = new GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency.JobScheduleUccursDailyInfo();
            this._scheduleUccursWeeklyInfo = new GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency.JobScheduleUccursWeeklyInfo();
            this._scheduleUccursMonthlyInfo = new GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency.JobScheduleUccursMonthlyInfo();

			// Daily matches the 1-day interval set in JobScheduleUccursDailyInfo.
			this._updateFrequency = JobScheduleUpdateFrequency.Daily;
		}

		#region Properties
        #region IJobScheduleUpdateFrequencyInfo Members

		public IJobScheduleUccursOnceInfo ScheduleUccursOnceInfo 
		{
			get { return this._scheduleUccursOnceInfo; }
			set {this._scheduleUccursOnceInfo = value; }
		}
		
		public IJobScheduleUccursDailyInfo ScheduleUccursDailyInfo
		{
			get { return this._scheduleUccursDailyInfo; }
			set { this._scheduleUccursDailyInfo = value; }
		}
		
		public IJobScheduleUccursWeeklyInfo ScheduleUccursWeeklyInfo
		{
			get { return this._scheduleUccursWeeklyInfo; }
			set { this._scheduleUccursWeeklyInfo = value; }
		}
		
		public IJobScheduleUccursMonthlyInfo ScheduleUccursMonthlyInfo
		{
			get { return this._scheduleUccursMonthlyInfo; }
			set { this._scheduleUccursMonthlyInfo = value; }
		}
		
		public JobScheduleUpdateFrequency UpdateFrequency 
		{
			get { return this._updateFrequency; }
			set { this._updateFrequency = value; }
		}

		#endregion
		#endregion
	}
}
