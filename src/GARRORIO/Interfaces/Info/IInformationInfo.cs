using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.Info
{
    /// <summary>
    /// One line of information, with sub items.
    /// </summary>
    public interface IInformationInfo
    {
        string Titel { get; set; }
        string Content { get; set; }
        int SortOrder { get; set; }
        int SubMaxSortOrder { get; set; }
        InfoType Infotype { get; set; }
        IList SubItemsList { get; set; }
    }
}
