/*
 * Holds two daily timings, a single StartTime and a repeat every StartEachFrequency units of
 * StartEachFrequencyType between a start and an end time, with UseOccursEach as the flag between
 * them.
 */
using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// When in the day a schedule runs.
    /// </summary>
    public interface IJobScheduleDailyFrequencyInfo
    {
        bool UseOccursEach { get; set; }
        DateTime StartTime { get; set; }
        int StartEachFrequency { get; set; }
        JobScheduleDailyUpdateFrequency StartEachFrequencyType { get; set; }
        DateTime StartEachStartTime { get; set; }
        DateTime StartEachEndTime { get; set; }
    }
}
