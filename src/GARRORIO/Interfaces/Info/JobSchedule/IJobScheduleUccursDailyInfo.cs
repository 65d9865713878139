using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// A schedule that runs every n days.
    /// </summary>
    public interface IJobScheduleUccursDailyInfo
    {
        int UpdateFrequencyDays { get; set; }
    }
}
