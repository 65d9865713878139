namespace GARRORIO.Common
{
    /// <summary>
    /// The day a monthly-relative agent schedule runs on, as the agent stores it in the
    /// schedule's frequency interval.
    /// </summary>
    public enum JobScheduleFrequency
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7,
        Day = 8,
        Weekday = 9,
        WeekendDay = 10,
    }
}
