/*
 * Exposes the chosen data set sources as one untyped list.
 */
using System.Collections;

namespace GARRORIO.Framework.Interface
{
    public interface IChosenDataSetSourcesInfos
    {
        IList DataSetSources { get; set; }
    }
}
