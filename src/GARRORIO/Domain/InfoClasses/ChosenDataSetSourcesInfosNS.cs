/*
 * Carries the chosen data set sources: a list of sources, a second list named Hovedarter, and a
 * flag for showing dimensions as parent-child. Both lists start empty and the flag starts true.
 * The setters replace a list by reference and accept null.
 */
using System;
using System.Collections;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.Info;

namespace GARRORIO.Domain.InfoClasses
{
  /// <summary>
  /// Summary description for ChosenDataSetSourcesInfos.
  /// </summary>
  [Serializable]
  public class ChosenDataSetSourcesInfosNS : IChosenDataSetSourcesInfosNS, IChosenDataSetSourcesInfos
  {
    private IList _lstAccountSources;
    private bool _blnDimensionsAsParentChild;
    private IList _lstHovedarter;

    public ChosenDataSetSourcesInfosNS()
    {
      _lstAccountSources= new ArrayList();
		  _lstHovedarter = new ArrayList();
		  _blnDimensionsAsParentChild = true;
    }

    #region IChosenDataSetSourcesInfosNS Members

    public IList DataSetSources
    {
      get
      {
        return _lstAccountSources;
      }
      set
      {
        _lstAccountSources = value;
      }
    }

		public bool DimensionsAsParentChild
		{
			get
			{
				return _blnDimensionsAsParentChild;
			}
			set
			{
				_blnDimensionsAsParentChild = value;
			}
		}

		public IList Hovedarter
		{
			get
			{
				return _lstHovedarter; 
			}
			set
			{
				_lstHovedarter  = value;
			}
		}

    #endregion
  }
}
