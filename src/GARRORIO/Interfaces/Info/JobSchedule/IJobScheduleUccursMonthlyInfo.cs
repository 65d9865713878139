using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// A schedule that runs on a day of every n months.
    /// </summary>
    public interface IJobScheduleUccursMonthlyInfo
    {
        bool UseDay { get; set; }
        int DayDayNumber { get; set; }
        int DayMonthNumber { get; set; }
        DayInMonthIndex EveryDayInMonthIndex { get; set; }
        DayInMonth EveryWeekDay { get; set; }
        int EveryMonthNumber { get; set; }
    }
}
