namespace DorveTix.SSRS
{
    /// <summary>
    /// A report's subscription, as ReportServiceHelper keeps it in its (so far unused) list.
    /// </summary>
    public class ReportSubscription
    {
    }
}
