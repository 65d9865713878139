namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// SSRS-serverens oplysninger i datamarten (navn/værdi); typenavnet vælger SQL'en i SQLConfig.
    /// </summary>
    public class SysSSRSInfo : SysInfo
    {
    }

    /// <summary>
    /// SSAS-serverens oplysninger i datamarten (navn/værdi); typenavnet vælger SQL'en i SQLConfig.
    /// </summary>
    public class SysSSASInfo : SysInfo
    {
    }
}
