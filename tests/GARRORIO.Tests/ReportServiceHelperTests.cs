// DorveTix.SSRS.ReportServiceHelper (026) against the SSRS stand-in (stubs/ReportingServices).
using System;
using System.IO;
using System.Linq;
using System.Text;
using DorveTix.SSRS;
using GARRORIO.Common.Exceptions;
using Xunit;

namespace GARRORIO.Tests
{
    public class ReportServiceHelperTests
    {
        /// <summary>
        /// A folder, data source and report written through one helper, bound and opened to a user, are
        /// found by a second helper on the same server (named by the machine's name instead of localhost).
        /// </summary>
        [Fact]
        public void DeployedReportIsSeenByAnotherConnection()
        {
            Environment.SetEnvironmentVariable("SSRS_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "ssrs_" + Guid.NewGuid().ToString("N")));
            ReportServiceHelper helper = new ReportServiceHelper();
            helper.Connect("localhost/ReportServer");
            helper.CreateFolder("GARRORIO", "Rapporter", "False", "/");
            helper.CreateFolder("Demo", "Demo", "False", "/GARRORIO");
            helper.WriteDataSource("GARRORIO-Demo", "GARRORIO/Demo", true, "Datakilde", "(local)", "Demo");
            byte[] rdl = Encoding.UTF8.GetBytes("<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\">"
                + "<DataSources><DataSource Name=\"DS\"><DataSourceReference>Gammel</DataSourceReference></DataSource></DataSources></Report>");
            helper.WriteReport(rdl, "Salg", "GARRORIO/Demo", "Salgsrapport", "False");
            helper.SetDataSourceReference("GARRORIO/Demo/Salg", "GARRORIO/Demo/GARRORIO-Demo", "DS");
            helper.SetSystemWideRoleOnFolder("/GARRORIO", "DOMAENE\\Bruger", true);

            ReportServiceHelper other = new ReportServiceHelper();
            other.Connect("http://" + Environment.MachineName + "/ReportServer");
            Assert.True(other.CheckReportExist("/GARRORIO/Demo/Salg"));
            Assert.Equal(rdl, other.ReadReport("/GARRORIO/Demo", "Salg"));
            Assert.Equal("Data Source=(local);Initial Catalog=Demo", other.ReadDataSource("/GARRORIO/Demo", "GARRORIO-Demo").ConnectString);
            bool inherits;
            var policy = other.ReadPolicies("/GARRORIO/Demo", out inherits).Single(p => p.GroupUserName == "DOMAENE\\Bruger");
            Assert.True(inherits);
            Assert.Equal("Content Manager", policy.Roles.Single().Name);

            Assert.Throws<CouldNotConnectException>(() => new ReportServiceHelper().Connect("http://rapportserver.example/ReportServer"));
        }
    }
}
