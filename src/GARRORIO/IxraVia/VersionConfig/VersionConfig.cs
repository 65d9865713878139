/*
 * XML-serialized description of data source versions, groups of versions, and the relations
 * between them. Each Relation links a group id to a version id. GetVersions and GetGroups walk
 * VersionGroupRelation to find which versions a group has and which groups cover a set of
 * versions, while the two lookup methods find a single group by value or by id.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using GARRORIO.Common;

namespace GARRORIO.IxraVia.VersionConfig
{
	[XmlRootAttribute("VersionConfig", IsNullable = false)]
	public class VersionConfig : ElementObject
	{
		[XmlArray("VersionList", IsNullable = false)]
		public VersionItem[] VersionList;
        [XmlArray("VersionGroup", IsNullable = false)]
		public Group[] VersionGroup;

		[XmlArray("VersionGroupRelation", IsNullable = false)]
		public Relation[] VersionGroupRelation;


        /// <summary>
        /// Builds a #-delimited list of the group's version ids in relation order, with # on both
        /// sides of each id. The first match turns "" into "#A#" and the next into "#A#B#"; a group
        /// without relations gives an empty string.
        /// </summary>
        public string GetVersions(Group g)
        {
            string retval = "";
            foreach (Relation r in VersionGroupRelation)
            {
                if (r.groupid == g.groupid)
                {
                    retval = (retval == "" ? "#" : retval) + r.versionid + "#";
                }
            }
            return retval;
        }

		public Group GetGroupByValue(string groupValue)
		{
			Group foundGroup = null;
			foreach (Group g in VersionGroup)
			{
				// Returns the first group whose value attribute matches exactly, or null if none
				// does.
				if (g.groupValue == groupValue)
				{
					foundGroup = g;
					break;
				}
			}
			return foundGroup;
		}

		public Group GetGroupByID(string groupID)
		{
			Group foundGroup = null;
			foreach (Group g in VersionGroup)
			{
				// First match by group id, or null when none matches.
				if (g.groupid == groupID)
				{
					foundGroup = g;
					break;
				}
			}
			return foundGroup;
		}

		/// <summary>
		/// Returns the groups that have a relation to every version in the list.
		/// </summary>
		public Group[] GetGroups(ArrayList versionList)
		{
			// Sorts the caller's list in place.
			versionList.Sort();
			ArrayList retval = new ArrayList();

			foreach (Group g in VersionGroup)
			{
				bool found = false;
				bool kunEnVersion = true;
				foreach (string v in versionList)
				{
					found = false;
					foreach (Relation r in VersionGroupRelation)
					{
						if (r.groupid == g.groupid && r.versionid == v)
						{
							found = true;
							break;
						}
					}
					// A group stays selected only if each version has a relation to it: for
					// versions 1 and 2, a group related to both is returned and one related only
					// to 1 is not. An empty list selects every group.
					kunEnVersion &= found;
				}
				if (kunEnVersion)
						retval.Add(g);
			}

			return (Group[])retval.ToArray(typeof(Group));
		}
	}

	[XmlRootAttribute("Version", Namespace = "", IsNullable = false)]
	public class VersionItem : ElementObject
	{
		[XmlAttribute()]
		public string pluginid;
		[XmlAttribute()]
		public string versionid;
		[XmlAttribute()]
		public string label;
	}

	[XmlRootAttribute( Namespace = "", IsNullable = false)]
	public class Group : ElementObject
	{
		[XmlAttribute()]
		public string groupid;
		[XmlAttribute()]
		public string label;
		[XmlAttribute()]
		public int index;
		[XmlAttribute()]
		public int promoteindex;
		/// <summary>
		/// Serialized as the value attribute, which GetGroupByValue matches on.
		/// </summary>
		[XmlAttribute("value")]
		public string groupValue;
		/// <summary>
		/// Code that shows a Group as text shows its label.
		/// </summary>
		public override string ToString()
		{
			return this.label;
		}
	}

	[XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class Relation : ElementObject
	{
		[XmlAttribute()]
		public string groupid;
		[XmlAttribute()]
		public string versionid;
	}

}
