using System;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency
{
	/// <summary>
	/// Klasse benyttes til at gemme daily ugtentlige informationer.
	/// </summary>
	[Serializable]
	public class JobScheduleUccursDailyInfo : IJobScheduleUccursDailyInfo
	{
        private int _updateFrequencyDays;

		public JobScheduleUccursDailyInfo()
		{
			// 1 means every day; no lower bound is checked, so 0 or negatives can be set.
			this._updateFrequencyDays = 1;
		}

        #region IJobScheduleUccursDailyInfo Members

        /// <summary>Antal dage som skal være mellem hver opdatering. Standard er at opdatere dagligt.</summary>
		public int UpdateFrequencyDays 
		{
			get { return this._updateFrequencyDays; }
			set { this._updateFrequencyDays = value; }
		}

        #endregion
	}
}
