using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.Info
{
    /// <summary>
    /// The chosen NS data set sources with their dimension and main account settings.
    /// </summary>
    public interface IChosenDataSetSourcesInfosNS : IChosenDataSetSourcesInfos
    {
        bool DimensionsAsParentChild { get; set; }
        IList Hovedarter { get; set; }
    }
}
