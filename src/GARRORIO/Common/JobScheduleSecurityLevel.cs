namespace GARRORIO.Common
{
    /// <summary>
    /// The thresholds of the run schedule dialog: an option is offered only while the schedule's
    /// level is below the option's threshold, so a schedule that already runs often is not made
    /// to run more seldom.
    /// </summary>
    public static class JobScheduleSecurityLevel
    {
        public const JobScheduleLevel OnceLevel = JobScheduleLevel.Once;
        public const JobScheduleLevel MonthlyLevel = JobScheduleLevel.Monthly;
        public const JobScheduleLevel WeeklyLevel = JobScheduleLevel.Weekly;
        public const JobScheduleLevel IntervalLevel = JobScheduleLevel.Hourly;
    }
}
