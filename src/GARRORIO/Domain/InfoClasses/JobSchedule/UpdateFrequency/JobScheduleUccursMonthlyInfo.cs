/*
 * Serializable holder for monthly schedule settings. These are a UseDay flag, a day number and
 * month number pair, a day-in-month index and weekday pair, and a month interval. Setters store
 * whatever value they are given, with no range checks.
 */
using System;
using GARRORIO.Common;

namespace GARRORIO.Domain.InfoClasses.JobSchedule.UpdateFrequency
{
	[Serializable()]
	public class JobScheduleUccursMonthlyInfo : GARRORIO.Interfaces.Info.JobSchedule.IJobScheduleUccursMonthlyInfo
	{
        private bool _useDay;
        private int _dayDayNumber;
        private int _dayMonthNumber;
        private DayInMonthIndex _everyWeekIndex;
        private DayInMonth _everyWeekDay;
        private int _everyMonthNumber;

        public JobScheduleUccursMonthlyInfo()
        {
            // Defaults are UseDay true, DayDayNumber 1, DayMonthNumber 1, First and Weekday for
            // the index pair, and EveryMonthNumber 1.
            _useDay = true;
            _dayDayNumber = 1;
            _dayMonthNumber = 1;
            _everyWeekIndex = DayInMonthIndex.First;
            _everyWeekDay = DayInMonth.Weekday;
            _everyMonthNumber = 1;
        }

        public bool UseDay
        {
            get { return _useDay; }
            set { _useDay = value; }
        }

        public int DayDayNumber
        {
            get { return _dayDayNumber; }
            set { _dayDayNumber = value; }
        }

        public int DayMonthNumber
        {
            get { return _dayMonthNumber; }
            set { _dayMonthNumber = value; }
        }

        /// <summary>
        /// The property name differs from its field, _everyWeekIndex, so search by either name when
        /// tracing it.
        /// </summary>
        public DayInMonthIndex EveryDayInMonthIndex
        {
            get { return _everyWeekIndex; }
            set { _everyWeekIndex = value; }
        }

        public DayInMonth EveryWeekDay
        {
            get { return _everyWeekDay; }
            set { _everyWeekDay = value; }
        }

        public int EveryMonthNumber
        {
            get { return _everyMonthNumber; }
            set { _everyMonthNumber = value; }
        }
    }
}
