/*
 * Holds a main account type and its sub type, each with a number and a name, the account range
 * FromAccount to ToAccount, an int Active, a template name and a KontoplanVersion.
 */
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.Info
{
    /// <summary>
    /// A main account type (hovedart) with its account range.
    /// </summary>
    public interface IHovedartInfo
    {
        string Title { get; set; }
        int HovedartNr { get; set; }
        string UnderartNavn { get; set; }
        int UnderartNr { get; set; }
        int FromAccount { get; set; }
        int ToAccount { get; set; }
        int Active { get; set; }
        string TemplateName { get; set; }
        KontoplanVersion kontoplanVersion { get; set; }
    }
}
