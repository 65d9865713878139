/*
 * Serializable holder for a weekly schedule: a week interval defaulting to 1, and a set of
 * weekdays. The getter hands out the live table, so callers change it in place, while the setter
 * replaces it whole.
 */
using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency
{
	[Serializable()]
	public class JobScheduleUccursWeeklyInfo : GARRORIO.Interfaces.Info.JobSchedule.IJobScheduleUccursWeeklyInfo
    {
        private int _weeklyInterval;
        private Hashtable _weekDays;

        public JobScheduleUccursWeeklyInfo()
        {
            _weeklyInterval = 1;
            _weekDays = new Hashtable();
            // Each weekday is stored as both key and value, so the table acts as a set. Only
            // Saturday is present by default.
            _weekDays.Add(GARRORIO.Common.WeekDays.Saturday, GARRORIO.Common.WeekDays.Saturday);
        }

        public int WeeklyInterval
        {
            get { return _weeklyInterval; }
            set { _weeklyInterval = value; }
        }

        public Hashtable WeekDays
        {
            get { return _weekDays; }
            set { _weekDays = value; }
        }
    }
}
