/*
 * Holds one information item: title, content, sort order, info type, a list of sub-items, and a
 * SubMaxSortOrder value. Only the sub-item list is created up front; the strings stay null and the
 * numbers zero until set.
 */
using GARRORIO.Framework;
using GARRORIO.Common;
using GARRORIO.Interfaces.Info;
using System.Collections;

namespace GARRORIO.Domain.InfoClasses
{
	/// <summary>
	/// GARRORIO class - information
	/// </summary>
	public class InformationInfo : IInformationInfo
	{
		private string _titel;
		private string _content;
		private IList _subItemsList;
		private InfoType _infoType;
		private int _sortOrder;
		private int _subMaxSortOrder;

		public InformationInfo()
		{
			this._subItemsList = new ArrayList();
		}

        public string Titel
        {
          get 
          { 
            return _titel; 
          }
          set 
          {
            _titel = value; 
          }
        }

		public string Content
		{
		  get 
		  {
				return this._content; 
		  }
		  set 
		  {
			this._content = value;
		  }
		}

		public int SortOrder 
		{
		  get 
		  {
			return _sortOrder;
		  }
		  set 
		  {
			_sortOrder = value;
		  }
		}

		/// <summary>
		/// Stored exactly as given and not recomputed when SubItemsList changes, so whoever fills
		/// the list must keep it in step.
		/// </summary>
		public int SubMaxSortOrder 
		{
		  get 
		  {
			return _subMaxSortOrder;
		  }
		  set 
		  {
			_subMaxSortOrder = value;
		  }
		}

		public InfoType Infotype 
		{
		  get 
		  {
			return _infoType;
		  }
		  set 
		  {
			_infoType = value;
		  }
		}

		public IList SubItemsList 
		{
		  get 
		  {
			  return _subItemsList;
		  }
		  set 
		  {
			_subItemsList = value;
		  }
		}
	}
}
