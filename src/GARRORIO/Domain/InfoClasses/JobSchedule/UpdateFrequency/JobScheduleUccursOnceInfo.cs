/*
 * Serializable holder for a single run time. It defaults to DateTime.Today, the local date at
 * 00:00.
 */
using System;

namespace GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency
{
	[Serializable()]
	public class JobScheduleUccursOnceInfo : GARRORIO.Interfaces.Info.JobSchedule.IJobScheduleUccursOnceInfo
    {
        private DateTime _updateDateTime;

        public JobScheduleUccursOnceInfo()
        {
            _updateDateTime = DateTime.Today;
        }

        public DateTime UpdateDateTime
        {
            get { return _updateDateTime; }
            set { _updateDateTime = value; }
        }
    }
}
