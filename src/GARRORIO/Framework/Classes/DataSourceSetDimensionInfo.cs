/*
 * Tracks the dimensions of a data source set in two hashtables keyed by dimension name. One maps a
 * name to its dimension object, and the other maps a name to a mapped dimension name. Removing a
 * dimension also drops its mapping, so no mapping is left behind for a dimension that is gone.
 */
using System;
using System.Collections;

namespace GARRORIO.Framework.Classes
{
	[Serializable]
	public class DataSourceSetDimensionInfo : Interface.IDataSourceSetDimensionInfo
	{
		private Hashtable _dimmensionSet;
		private Hashtable _mappedDimmensionSet;
		public DataSourceSetDimensionInfo()
		{
			_dimmensionSet = new Hashtable();
			_mappedDimmensionSet = new Hashtable();
		}
		#region Egenskaber
		public Hashtable DimmensionSet
		{
			get{return _dimmensionSet;}
			set{_dimmensionSet = value;}
		}
		public Hashtable MappedDimmensionSet
		{
			get {return _mappedDimmensionSet;}
			set {_mappedDimmensionSet = value;}
		}
		#endregion
		#region Metoder
		/// <summary>
		/// Hashtable.Add throws ArgumentException when the name is already present rather than
		/// overwriting it, so use ExistDimmension first when a name may repeat.
		/// </summary>
		public void AddDimmension(string dimensionName, object dimension)
		{
			_dimmensionSet.Add(dimensionName, dimension);
		}
		public bool ExistDimmension(string dimensionName)
		{
			return _dimmensionSet.ContainsKey(dimensionName);
		}
		public void removeDimmension(string dimensionName)
		{
			_dimmensionSet.Remove(dimensionName);
			// The mapping is cleared as well; removing a name that is not in either table does
			// nothing.
			removeMappedDimmension(dimensionName);
		}
		public void AddMappedDimmension(string dimensionName, string mappedDimensionName)
		{
			// As with AddDimmension, a name that is already mapped throws instead of being
			// remapped.
			_mappedDimmensionSet.Add(dimensionName, mappedDimensionName);
		}
		public bool ExistMappedDimmension(string dimensionName)
		{
			return _mappedDimmensionSet.ContainsKey(dimensionName);
		}
		public void removeMappedDimmension(string dimensionName)
		{
			if (ExistMappedDimmension(dimensionName))
			{
				_mappedDimmensionSet.Remove(dimensionName);
			}
		}
		#endregion
	}
}
