using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// The first and last day of a schedule.
    /// </summary>
    public interface IJobScheduleDurationInfo
    {
        bool UseEndDate { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
    }
}
