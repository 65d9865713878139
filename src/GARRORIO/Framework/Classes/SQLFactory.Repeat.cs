using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Framework.Classes {
	/// <summary>
	/// Den generiske klasse til at læse de objekttype der systemet arterer med, der sker altså en mapping mellem en SQL kommando og et objekt.
	/// </summary>
	public class SQLFactory<T> {
		/// <summary>
		/// Den database indstans som skal afvikle SQL kommandoen.
		/// </summary>
		public ISQLDatabase Database { get; set; }

		/// <summary>
		/// Den SQL kommando der skal projiceres på objekttypen.
		/// </summary>
		public string Query { get; protected set; }

		/// <summary>
		/// Den dictionary der indeholder SQL kommandoerne.
		/// </summary>
		public Dictionary<string, string> TypeQueryDictionary { get; protected set; }

		/// <summary>
		/// Den er rekursiv og kalder sig selv til den rammer toppen af den feature trae af typer som den skal auto læse ind fra en SQL.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public string CalcTypeMappingName(object o) {
			// Walks the public Parent fields up to the root. For example a SysRolle under a
			// SysModul under a SysPlugin gives "SysPlugin.SysModul.SysRolle", which becomes part
			// of the query key. Throws if a Parent is null.
			Type ot = o.GetType();
			string res;
			FieldInfo f1 = ot.GetField("Parent");
			res = ot.Name;
			if (f1 != null) res = CalcTypeMappingName(f1.GetValue(o)) + "." + res;
			return res;
		}

		public SQLFactory(ISQLDatabase database, Dictionary<string, string> typeMappingDictionary) {
			this.Database = database;
			this.TypeQueryDictionary = typeMappingDictionary;
		}


		/// <summary>
		/// Den generiske metode der projicerer SQL kommandoen på en reflektionsbaseret metode
		/// </summary>
		/// <param name="item"></param>
		/// <param name="Row"></param>
		protected void Read(T item, DataRow Row) {
			// Simple properties 
			var props = item.GetType().GetProperties();
			// First pass copies only those columns whose runtime type matches the property; DBNull
			// and other types are skipped silently.
			foreach (PropertyInfo prop in props) {
				if (prop.PropertyType.IsPublic && prop.CanRead && prop.CanWrite && Row.Table.Columns.Contains(prop.Name)) {
					if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof (string))) {
						if (typeof (string).IsAssignableFrom(Row[prop.Name].GetType())) {
							prop.SetValue(item, (string) Row[prop.Name], null);
						}
					}
					else if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof (bool))) {
						if (typeof (bool).IsAssignableFrom(Row[prop.Name].GetType())) {
							prop.SetValue(item, (bool) Row[prop.Name], null);
						}
					}
					else if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof (int))) {
						if (typeof (int).IsAssignableFrom(Row[prop.Name].GetType())) {
							prop.SetValue(item, (int) Row[prop.Name], null);
						}
						else if (typeof (string).IsAssignableFrom(Row[prop.Name].GetType())) {
							int i = 0;
							// A string column that fails to parse as an int leaves the property
							// unchanged instead of throwing.
							if (int.TryParse((string) Row[prop.Name], out i)) {
								prop.SetValue(item, i, null);
							}
						}
					}
					else if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof (DateTime))
					         && typeof (DateTime).IsAssignableFrom(Row[prop.Name].GetType())) {
						prop.SetValue(item, (DateTime) Row[prop.Name], null);
					}
				}
			}
			// Second pass loads nested class properties through their own factory with this item
			// as parent. A non-public or read-only property is skipped, and the loop goes on with
			// the properties after it.
			foreach (PropertyInfo prop in props) {
				if (prop.PropertyType.IsPublic && prop.CanRead && prop.CanWrite) {
					// A string property is also a class, so a string property with no matching
					// column is sent to Get for the string type.
					if (!Row.Table.Columns.Contains(prop.Name) && prop.PropertyType.IsClass) {
						if (prop.PropertyType.IsGenericType) {
							var genType = prop.PropertyType.GetGenericArguments()[0];
							var genericType = typeof (SQLFactory<>).MakeGenericType(new[] {genType});
							var o = Activator.CreateInstance(genericType, new object[] {this.Database, this.TypeQueryDictionary});
							var genericMethod = genericType.GetMethod("GetList", new[] {typeof (object)});
							var genericList = genericMethod.Invoke(o, new object[] {item});
							prop.SetValue(item, genericList, null);
						}
						else {
							var genType = prop.PropertyType;
							var genericType = typeof (SQLFactory<>).MakeGenericType(new[] {genType});
							var o = Activator.CreateInstance(genericType, new object[] {this.Database, this.TypeQueryDictionary});
							var genericData = genericType.GetMethod("Get", new[] {typeof (object)});
							var genericDataInstans = genericData.Invoke(o, new object[] {item});
							prop.SetValue(item, genericDataInstans, null);
						}
					}
				}
				else {
					continue;
				}
			}
			// Every public generic field, for example a List such as ModulList, is filled through
			// GetList(item); a non-generic field such as Parent is skipped.
			foreach (FieldInfo field in item.GetType().GetFields()) {
				if (field.FieldType.IsGenericType) {
					var genType = field.FieldType.GetGenericArguments()[0];
					var genericType = typeof (SQLFactory<>).MakeGenericType(new[] {genType});
					var o = Activator.CreateInstance(genericType, new object[] {this.Database, this.TypeQueryDictionary});
					var genericList = genericType.GetMethod("GetList", new Type[] {typeof (object)}).Invoke(o, new object[] {item});
					field.SetValue(item, genericList);
				}
			}
		}

		/// <summary>
		/// Den generiske metode der finder SQL kommandoen i den givne dictionary.
		/// </summary>
		/// <param name="prefix"></param>
		/// <param name="t"></param>
		/// <param name="postfix"></param>
		/// <returns></returns>
		private string GetQuery(string prefix, Type t, string postfix) {
			string res = string.Empty;
			if (TypeQueryDictionary != null) {
				// Key format is prefix + type name + postfix, for example "DM.SysPlugin.GetList"
				// when the prefix is "DM.". A missing key gives an empty string rather than an
				// error.
				if (TypeQueryDictionary.ContainsKey(prefix + t.Name + postfix)) {
					res = TypeQueryDictionary[prefix + t.Name + postfix];
				}
			}
			else {
				throw new SQLException("TypeQueryDictionary property er null på " + this.GetType().Name);
			}
			return res;
		}

		/// <summary>
		/// Den generiske metode der indlæse en liste af objekter og returnere det samlet.
		/// </summary>
		/// <returns></returns>
		public List<T> GetList() {
			List<T> list = new List<T>();
			DataSet ds = null;
			// The prefix is the enum name of the warehouse type, so the same type can have
			// different queries per database.
			string prefixServerEtDB = Enum.GetName(typeof (DataWareHouseType), this.Database.DataWareHouseType) + ".";
			string prefix = prefixServerEtDB;

			Query = GetQuery(prefix, typeof (T), ".GetList");

			// A missing query returns an empty list without touching the database.
			if (!string.IsNullOrEmpty(Query)) {
				try {
					ds = this.Database.ExecuteWithResultsAsDataSet(Query);
					int tableElement = 0;
					// Only the first result table is read; any further tables are ignored.
					if (ds != null && ds.Tables.Count > tableElement && ds.Tables[tableElement].Rows.Count > 0) {
						foreach (DataRow Row in ds.Tables[tableElement].Rows) {
							T item = (T) Activator.CreateInstance(typeof (T));
							Read(item, Row);
							list.Add(item);
						}
					}
				}
				catch (Exception e) {
					throw new SQLException("Fejl i eksekvering af SQL scriptet (GetList): \"" + Query + "\".", e);
				}
			}
			return list;
		}

		/// <summary>
		/// Den generiske metode der indlæse en liste af objekter baseret på et parameter der indikere hvilken kontekst der skulle til.
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public List<T> GetList(object parent) {
			List<T> list = new List<T>();
			DataSet ds = null;
			// The key also holds the parent's type path, so the same child type needs its own
			// query under each parent.
			string prefixServerEtDB = Enum.GetName(typeof (DataWareHouseType), this.Database.DataWareHouseType) + "."
			                          + CalcTypeMappingName(parent) + ".";
			string prefix = prefixServerEtDB;

			Query = GetQuery(prefix, typeof (T), ".GetList");
			try {
				// The #Name# placeholders are filled from the parent and every ancestor before the
				// query runs.
				string CalculatedQuery = CalcQuery(parent, Query);
				if (!string.IsNullOrEmpty(CalculatedQuery)) {
					ds = this.Database.ExecuteWithResultsAsDataSet(CalculatedQuery);

					int tableElement = 0;

					if (ds != null && ds.Tables.Count > tableElement && ds.Tables[tableElement].Rows.Count > 0) {
						foreach (DataRow Row in ds.Tables[tableElement].Rows) {
							T item = (T) Activator.CreateInstance(typeof (T));
							FieldInfo parentField = item.GetType().GetField("Parent");
							if (parentField != null && parentField.IsPublic) {
								// Parent is set before Read, so nested loads started by Read can
								// already walk up through this item.
								parentField.SetValue(item, parent);
							}
							Read(item, Row);
							list.Add(item);
						}
					}
				}
			}
			catch (Exception e) {
				throw new SQLException("Fejl i eksekvering af SQL scriptet (GetList): \"" + Query + "\".", e);
			}
			return list;
		}

		/// <summary>
		/// Den generiske metode der indlæse et objekt baseret på et parameter der indikere hvilken kontekst der skulle til.
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public T Get(object parent) {
			T item = default(T);

			List<T> list = GetList(parent);
			// Only the first row is used; no rows gives default(T), which is null for classes.
			if (list.Count > 0) item = list[0];

			return item;
		}

		/// <summary>
		/// Den generiske metode der indlæse et objekt.
		/// </summary>
		/// <returns></returns>
		public T Get() {
			T item = default(T);

			List<T> list = GetList();
			if (list.Count > 0) item = list[0];

			return item;
		}


		/// <summary>
		/// Returnerer en dictionary, hvor U udgøre type på feltet i den valgte T, der benyttes som nøgle.
		/// </summary>
		/// <typeparam name="U">Type på nøgle feltet</typeparam>
		/// <param name="keyProperty">Navn på nøglefeltet</param>
		/// <returns>Dictionary med values af T typen, hvor U udgøre nøglefeltet</returns>
		public Dictionary<U, T> GetDictionary<U>(string keyProperty) {
			List<T> list = GetList();
			Dictionary<U, T> result = new Dictionary<U, T>();
			foreach (T item in list) {
				// Throws if keyProperty does not exist or its value is null; a duplicate key
				// throws instead of overwriting.
				var p1 = typeof (T).GetProperty(keyProperty);
				if (typeof (U).IsAssignableFrom(p1.GetValue(item, null).GetType())) {
					U value = (U) p1.GetValue(item, null);
					if (result.ContainsKey(value) == false) {
						result.Add(value, item);
					}
					else {
						throw
							new global::GARRORIO.Common.Exceptions.FormatException("Den valgte property " + keyProperty
							                                                  +
							                                                  " skal indeholde unikke værdier. Værdien "
							                                                  + value.ToString()
							                                                  + " er allerede anvendt.");
					}
				}
				else {
					throw
						new global::GARRORIO.Common.Exceptions.FormatException("Den valgte property " + keyProperty
						                                                  + " passer ikke med typen " + typeof (U).Name
						                                                  + ". Propertytypen har typen "
						                                                  + p1.GetValue(item, null).GetType().ToString());
				}
			}
			return result;
		}

		/// <summary>
		/// Den generiske metode der indlæse et dictionary.
		/// </summary>
		/// <param name="keyProperty"></param>
		/// <param name="valueProperty"></param>
		/// <returns></returns>
		public Dictionary<string, string> GetDictionary(string keyProperty, string valueProperty) {
			var list = GetList();
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (T item in list) {
				var p1 = typeof (T).GetProperty(keyProperty);
				var p2 = typeof (T).GetProperty(valueProperty);
				// A null value property gives an empty value. The duplicate message reports the value,
				// not the duplicate key.
				if (typeof (string).IsAssignableFrom(p1.GetValue(item, null).GetType())) {
					string p1Value = (string) p1.GetValue(item, null);
					string p2Value = string.Empty;
					if (p2.GetValue(item, null) is string) {
						p2Value = (string) p2.GetValue(item, null);
					}
					if (result.ContainsKey(p1Value) == false) {
						result.Add(p1Value, p2Value);
					}
					else {
						throw
							new global::GARRORIO.Common.Exceptions.FormatException("Den valgte property " + keyProperty
							                                                  +
							                                                  " skal indeholde unikke værdier. Værdien "
							                                                  + p2Value.ToString()
							                                                  + " er allerede anvendt.");
					}
				}
				else {
					throw
						new global::GARRORIO.Common.Exceptions.FormatException("Den valgte key property " + keyProperty
						                                                  + " passer ikke med typen System.string"
						                                                  + " eller key property " + valueProperty
						                                                  + " passer ikke med typen System.string."
						                                                  + " Key propertytypen har typen "
						                                                  + p1.GetValue(item, null).GetType()?.ToString()
						                                                  + " og Value propertytypen har typen "
						                                                  + p2.GetValue(item, null)?.GetType()?.ToString());
				}
			}
			return result;
		}
		/// <summary>
		/// Denne metode er rekursiv og kaldes ind til at SQL kommandoen er udfyldt
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="sqlQuery"></param>
		/// <returns></returns>
		public string CalcQuery(object parent, string sqlQuery) {
			string res = sqlQuery;
			//
			// læs egenskaberne og afsæt dem i teksten at de skal udskiftes med #egenskabsnavn#
			//
			foreach (PropertyInfo p in parent.GetType().GetProperties()) {
				// Only placeholders matching a property name are replaced. Nearer objects are
				// replaced first, so a child property shadows an ancestor property of the same
				// name.
				if (res.Contains("#" + p.Name + "#")) {
					res = global::GARRORIO.Common.Functions.AddSQLParameterObject(res, "#" + p.Name + "#", p.GetValue(parent, null));
				}
			}
			//
			// hvis objektet stadig har en parent rekursiv metodekald med den nye SQL  streng
			//
			FieldInfo fi1;
			// Recursion stops at the first type that has no Parent field, and a null Parent
			// throws.
			fi1 = parent.GetType().GetField("Parent");
			if (fi1 != null) {
				res = CalcQuery(fi1.GetValue(parent), res);
			}
			return res;
		}

		/// <summary>
		/// Den generiske metode der indlæse en sorteret liste.
		/// </summary>
		/// <param name="comparer"></param>
		/// <returns></returns>
		public List<T> GetSortedList(IComparer<T> comparer) {
			//
			// hvis comparer ikke er sat kastes en Argumentexception fejl
			//
			if (comparer == null) {
				throw new ArgumentNullException("comparer", "Comparer is null.");
			}
			else {
				List<T> list = GetList();
				// GetList never returns null, so the Sort always runs.
				if (list != null) {
					list.Sort(comparer);
				}
				return list;
			}
		}
	}
}
