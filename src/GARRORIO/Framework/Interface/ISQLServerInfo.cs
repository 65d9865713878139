/*
 * SQL Server connection settings: name, integrated security or login and password, and certificate
 * trust.
 */
namespace GARRORIO.Framework.Interface
{
    public interface ISQLServerInfo
    {
        string ServerName { get; set; }
        bool IntegratedSecurity { get; set; }
        string LoginName { get; set; }
        string LoginPassword { get; set; }
        bool TrustServerCertificate { get; set; }
    }
}
