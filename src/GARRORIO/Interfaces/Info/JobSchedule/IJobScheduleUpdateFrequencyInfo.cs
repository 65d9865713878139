using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// How often a schedule runs: once, daily, weekly or monthly.
    /// </summary>
    public interface IJobScheduleUpdateFrequencyInfo
    {
        IJobScheduleUccursOnceInfo ScheduleUccursOnceInfo { get; set; }
        IJobScheduleUccursDailyInfo ScheduleUccursDailyInfo { get; set; }
        IJobScheduleUccursWeeklyInfo ScheduleUccursWeeklyInfo { get; set; }
        IJobScheduleUccursMonthlyInfo ScheduleUccursMonthlyInfo { get; set; }
        JobScheduleUpdateFrequency UpdateFrequency { get; set; }
    }
}
