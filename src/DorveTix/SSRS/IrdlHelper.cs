/*
 * Declares a report helper: callers set the cm2px factor and the logo bytes, size, margins and
 * placement, subscribe to progress events that carry a decimal percent and optionally a message,
 * then call DynamicReplace or DynamicReplaceVB with plugin IDs and the report's name, ID and
 * version.
 */
using System.Collections;

namespace DorveTix.SSRS
{
    public delegate void ReportProgress(decimal percent);
    public delegate void ReportProgressMessage(decimal percent, string message);

    public interface IrdlHelper
    {
        // report progress
        event ReportProgress ReportProgressEvent;

        // report a message along with progress
        event ReportProgressMessage ReportProgressMessageEvent;

        decimal cm2px { get; set; }

        byte[] Logo { get; set; }
        decimal LogoTopMargin { get; set; }
        decimal LogoHeight { get; set; }

        decimal LogoHorizontalMargin { get; set; }

        string LogoPlacement { get; set; }
        bool LogoPreserveSize { get; set; }

        void DynamicReplaceVB(ArrayList pluginIDList, string reportName, string reportID, string reportVersion);
        void DynamicReplace(ArrayList pluginIDList, string reportName, string reportID, string reportVersion, string folderName);

    }
}
