/*
 * Typed list of ILDVPluginInfo on top of CollectionBase. A plugin counts as present when the list
 * holds an entry equal to it or any entry with the same IdentityName. Add therefore acts as a
 * replace: it removes the match and appends the new item at the end.
 */
using System;
using System.Collections;
using GARRORIO.Common;

namespace GARRORIO.Framework
{
	[Serializable]
	public class PluginInfoList : CollectionBase
	{
		public Framework.Interface.ILDVPluginInfo this[int index]
		{
			get{return (Framework.Interface.ILDVPluginInfo)List[index];}
			set{List[index] = value;}
		}
		public int Add(Framework.Interface.ILDVPluginInfo pluginInfo)
		{
			// Returns the index from List.Add, so a replaced plugin moves to the last position
			// instead of keeping its old one.
			int returnIndex = 0;

			if (!this.Contains(pluginInfo))
			{
				returnIndex = List.Add(pluginInfo);
			}
			else
			{
				this.Remove(pluginInfo);
				returnIndex = List.Add(pluginInfo);
			}
			return returnIndex;
		}

		public void Remove(Framework.Interface.ILDVPluginInfo pluginInfo)
		{
			// Removes one entry equal to the argument and then the last entry with a matching
			// IdentityName, so a single call can remove two entries.
			if (List.Contains(pluginInfo))
				RemoveByReference(pluginInfo);

			if (ContainsByIdentityName(pluginInfo))
				RemoveByIdentityName(pluginInfo.IdentityName);
		}

		public bool Contains(Framework.Interface.ILDVPluginInfo pluginInfo)
		{
			// The non-short-circuit | means the name scan runs even when an equal entry has
			// already been found.
			return (List.Contains(pluginInfo) | ContainsByIdentityName(pluginInfo));
		}
		private bool ContainsByIdentityName(Framework.Interface.ILDVPluginInfo pluginInfo)
		{
			bool returnValue = false;
			// Scans the whole list without stopping at the first match.
			foreach (object plugin in List)
			{
				if (((Framework.Interface.ILDVPluginInfo)plugin).IdentityName == pluginInfo.IdentityName)
					returnValue = true;
			}
			return returnValue;
		}
		private void RemoveByReference(Framework.Interface.ILDVPluginInfo pluginInfo)
		{
			List.Remove(pluginInfo);
		}
		private void RemoveByIdentityName(string pluginInfoIdentityName)
		{
			Framework.Interface.ILDVPluginInfo pluginToRemove = null;
			// Keeps the last entry whose name matches. Removal waits until after the loop because
			// changing the list during foreach makes the enumerator throw.
			foreach (Framework.Interface.ILDVPluginInfo plugin in List)
			{
				if (plugin.IdentityName == pluginInfoIdentityName)
					pluginToRemove = plugin;
			}
			if (pluginToRemove != null)
				List.Remove(pluginToRemove);
		}
	}
}
