/*
 * Gathers one job's schedule: how often, when in the day and over which dates it runs, plus its
 * enabled, exists and run-now flags, next run time, job id and level.
 */
using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.Info.JobSchedule
{
    /// <summary>
    /// The schedule of an update job.
    /// </summary>
    public interface IJobScheduleInfo
    {
        DateTime NextRunTime { get; set; }
        bool Enabled { get; set; }
        bool Exists { get; set; }
        IJobScheduleUpdateFrequencyInfo UpdateFrequency { get; set; }
        IJobScheduleDailyFrequencyInfo DailyFrequency { get; set; }
        IJobScheduleDurationInfo Duration { get; set; }
        bool RunNow { get; set; }
        String JobId { get; set; }
        JobScheduleLevel Level { get; set; }
    }
}
