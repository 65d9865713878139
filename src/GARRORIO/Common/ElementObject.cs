/*
 * Gives configuration elements a shallow copy and two text renderings, both built by reflection
 * over the public fields of the runtime type. Fields of type int, string or bool become name-value
 * pairs. ToScript also recurses into ArrayList and ElementObject[] fields, indenting each level
 * two more spaces.
 */
using System;
using System.Collections;

namespace GARRORIO.Common
{
	/// <summary>
	/// Base of the XML configuration elements (moved here from IxraVia's VersionConfig.cs so that every
	/// assembly shares it).
	/// </summary>
	public class ElementObject : ICloneable
	{
		public object Clone()
		{
			// The copy is shallow, so list and array fields are shared between the copy and the
			// original.
			return this.MemberwiseClone();
		}

		public virtual string ToScript(string indent)
		{
			Type t = this.GetType();

			string ret = indent + this.GetType().Name;

			foreach (System.Reflection.FieldInfo field in t.GetFields())
			{
				if (typeof(int).IsAssignableFrom(field.FieldType) || typeof(string).IsAssignableFrom(field.FieldType) || typeof(bool).IsAssignableFrom(field.FieldType))
				{
					string fieldName = field.Name;
					object obj = field.GetValue(this);
					string fieldValue;
					if (obj != null)
					{
						fieldValue = obj.ToString();
					}
					else
					{
						fieldValue = "";
					}
					// For example, public fields Id = 3 and Name = null give Item @Id="3"
					// @Name="".
					ret += " @" + fieldName + "=\"" + fieldValue + "\"";
				}
			}
			ret = ret == null ? "" : ret;

			string children = "";
			foreach (System.Reflection.FieldInfo field in t.GetFields())
			{
				if (typeof(System.Collections.ArrayList).IsAssignableFrom(field.FieldType))
				{
					ArrayList al = (ArrayList)field.GetValue(this);

					// Every item must be an ElementObject, or the foreach cast throws
					// InvalidCastException. Both loops also need the field to be non-null.
					foreach (ElementObject o in al)
					{
						children += o.ToScript(indent + "  ");
					}
				}
				// Arrays of elements, e.g. VersionConfig's VersionItem[] and Relation[].
				if (typeof(ElementObject[]).IsAssignableFrom(field.FieldType))
				{
					ElementObject[] arrEO = (ElementObject[])field.GetValue(this);

					foreach (ElementObject o in arrEO)
					{
						children += o.ToScript(indent + "  ");
					}
				}
			}

			if (children != "")
			{
				// An element with children gets a braced block, and a leaf ends with ";" and a
				// line break.
				ret += "\r\n" + indent + "{\r\n" + children + "\r\n" + indent + "}\r\n";
			}
			else
			{
				ret += ";\r\n";
			}

			return ret;
		}


		public override string ToString()
		{
			string ret;
			Type t = this.GetType();
			// Uses the same fields as ToScript but without the "@", and each pair is followed by a
			// space, for example <Item Id="3" Name="" >.
			ret = "<" + t.Name + " ";
			foreach (System.Reflection.FieldInfo field in t.GetFields())
			{
				if (typeof(int).IsAssignableFrom(field.FieldType) || typeof(string).IsAssignableFrom(field.FieldType) || typeof(bool).IsAssignableFrom(field.FieldType))
				{
					string fieldName = field.Name;
					object obj = field.GetValue(this);
					string fieldValue;
					if (obj != null)
					{
						fieldValue = obj.ToString();
					}
					else
					{
						fieldValue = "";
					}
					ret += fieldName + "=\"" + fieldValue + "\" ";
				}
			}
			return ret + ">";
		}

	}
}
