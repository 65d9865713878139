using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// A schedule that runs on week days every n weeks.
    /// </summary>
    public interface IJobScheduleUccursWeeklyInfo
    {
        int WeeklyInterval { get; set; }
        Hashtable WeekDays { get; set; }
    }
}
