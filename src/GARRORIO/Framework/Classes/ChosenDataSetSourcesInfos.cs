/*
 * Holds a serializable list of chosen data set sources, which starts as an empty ArrayList that
 * callers read or replace through DataSetSources.
 */
using System;
using System.Collections;

namespace GARRORIO.Framework.Classes
{
	[Serializable]
	public class ChosenDataSetSourcesInfos : Interface.IChosenDataSetSourcesInfos
	{
		private IList _lstDataSetSources;
		public ChosenDataSetSourcesInfos()
		{
			_lstDataSetSources = new ArrayList();
		}
		#region Egenskaber
		public IList DataSetSources
		{
			get{return _lstDataSetSources;}
			set{_lstDataSetSources = value;}
		}
		#endregion
	}
}
