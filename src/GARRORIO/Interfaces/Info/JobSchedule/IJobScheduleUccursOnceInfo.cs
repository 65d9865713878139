using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// A schedule that runs once.
    /// </summary>
    public interface IJobScheduleUccursOnceInfo
    {
        DateTime UpdateDateTime { get; set; }
    }
}
