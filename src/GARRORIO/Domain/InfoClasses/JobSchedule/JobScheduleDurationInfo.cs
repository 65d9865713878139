using System;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Domain.InfoClasses.JobSchedule
{
	/// <summary>
	/// GARRORIO class - planlagte knapper (duration)
	/// </summary>
	[Serializable]
	public class JobScheduleDurationInfo : IJobScheduleDurationInfo
	{
        /// <summary>
        /// Determines wether the job should run until an end date
        /// </summary>
        private bool _useEndDate;

        /// <summary>
        /// The date which the job should start
        /// </summary>
        private DateTime _startDate;

        /// <summary>
        /// The date which the job day should end at
        /// </summary>
        private DateTime _endDate;

		/// <summary>
		/// Start and end both default to today; the end date only counts when UseEndDate is true.
		/// </summary>
		public JobScheduleDurationInfo()
		{
			this._useEndDate = false;
			this._startDate = DateTime.Today;
			this._endDate = DateTime.Today;
		}

		#region Properties
        #region IJobScheduleDurationInfo Members

		public bool UseEndDate 
		{
			get { return this._useEndDate; }
			set {this._useEndDate  = value; }
		}
		
		public DateTime StartDate 
		{
			get { return this._startDate; }
			set { this._startDate  = value; }
		}
		
		public DateTime EndDate 
		{
			get { return this._endDate; }
			set { this._endDate  = value; }
		}

		#endregion
		#endregion
	}
}
