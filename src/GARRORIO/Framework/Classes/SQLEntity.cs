using System;
using System.Collections.Generic;
using System.Linq;

using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using System.Data;
using System.Reflection;
using GARRORIO.Common;
using System.Diagnostics.CodeAnalysis;


namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Only has a public parameterless constructor, which is what SQLFactory needs to create
    /// instances through Activator.CreateInstance(typeof(T)).
    /// </summary>
    public class SQLEntity
    {
        public SQLEntity()
        {
        }
    }

    /// <summary>
    /// Builds T objects from the first result table of a script looked up in TypeQueryDictionary. T
    /// must have a public parameterless constructor.
    /// </summary>
    public class SQLFactory<T>
    {
        /// <summary>
        /// Handler til at udføre databasekald.
        /// </summary>
        public Interface.ISQLDatabase Database { get; set; }
        /// <summary>
        /// SQL scriptet der bliver kørt på med brug af Database handleren.
        /// </summary>
        public string Query { get; protected set; }
        /// <summary>
        /// Mapping til queries.
        /// </summary>
        public Dictionary<string, string> TypeQueryDictionary { get; protected set; }

        /// <summary>
        /// Mapper objekttypernavne sammen med forældrenes typenavne. Eks. Forældren Plugin og datatypen Modul, bliver replaced med: Plugin.Modul
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public string CalcTypeMappingName(object o)
        {
            // Only a public field named Parent counts, because GetField without binding flags
            // finds public members only. A property called Parent is ignored. For a Cube loaded
            // through SSASConfigHelper, the chain gives "PluginCubeList.Plugin.Modul.Cube".
            Type t = o.GetType();
            FieldInfo f = t.GetField("Parent");
            string result = t.Name;

            // If the Parent field holds null, the recursive call throws NullReferenceException.
            // Parents must be assigned before mapping.
            if (f != null)
            {
                result = CalcTypeMappingName(f.GetValue(o)) + "." + result;
            }

            return result;
        }

        /// <param name="database">Handler til at udføre databasekald.</param>
        /// <param name="typeMappingDictionary">Mapping til queries.</param>
        public SQLFactory(GARRORIO.Framework.Interface.ISQLDatabase database, Dictionary<string, string> typeMappingDictionary)
        {
            // Nested loading in Read creates factories by reflection with exactly (Database,
            // TypeQueryDictionary). Changing this signature breaks that at run time, not at
            // compile time.
            Database = database;
            TypeQueryDictionary = typeMappingDictionary;
        }

        /// <summary>
        /// Læser egenskabsværdierne i datarækken og indsætter den i entitetsobjektet.
        /// Underobjekter er objekter der skal hentes ind i foranvendelse sammen med hovedobjektet, der svarer til en række i datatabellen.
        /// Underobjekterne bliver hentet ind ved at finde et script der mapper typenavetet på objektet, med Factorys type typenavn (T).
        /// Et script der skal hente listen af underobjekter skal begynde med at typenavnet på objektet, eks ModulDS.GetList.
        /// Et script der skal hente underobjektet skal begynde med at typenavnet på objektet, eks ModulDS.Get.
        /// Er der et forælderobjekt på underobjektet, fx når Modul har Plugin, og Modul har Row.
        /// Et plugin-administrations forældreobjekt returneres typenavnet med mappingnavnet omkring. Eks. Hentes en liste af plugins er mapning .GetList,
        /// men henterypenavnet via forælderen til modulerne er .Plugin.GetList.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="Row"></param>
        protected void Read(T item, DataRow Row)
        {
            // Runs three passes: columns go into simple properties, then class-typed properties
            // without a column are loaded by their own queries, then generic public fields are
            // loaded the same way.
            PropertyInfo[] pi = item.GetType().GetProperties();

            // indsæt egenskaber som primitive typer: int, bool, enum, etc.
            foreach (PropertyInfo prop in pi)
            {
                if (!prop.PropertyType.IsPublic || !prop.CanRead || !prop.CanWrite) { continue; }
                // DataColumnCollection.Contains ignores case, so a column named "navn" fills a
                // property named Navn.
                if (Row.Table.Columns.Contains(prop.Name))
                {
                    // A property declared as object also matches this first branch, so it only
                    // ever receives string values. DBNull values fail every type test below, and
                    // the property keeps its constructor value.
                    if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof(string)))
                    {
                        if (typeof(string).IsAssignableFrom(Row[prop.Name].GetType()))
                        {
                            prop.SetValue(item, (string)Row[prop.Name], null);
                        }
                    }
                    else if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof(bool)))
                    {
                        if (typeof(bool).IsAssignableFrom(Row[prop.Name].GetType()))
                        {
                            prop.SetValue(item, (bool)Row[prop.Name], null);
                        }
                    }
                    else if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof(int)))
                    {
                        // The column value must be exactly Int32 or a parsable string. A bigint
                        // column arrives as Int64 and is skipped. A string such as "12a" leaves
                        // the property unchanged.
                        if (typeof(int).IsAssignableFrom(Row[prop.Name].GetType()))
                        {
                            prop.SetValue(item, (int)Row[prop.Name], null);
                        }
                        else if (typeof(string).IsAssignableFrom(Row[prop.Name].GetType()))
                        {
                            int tal = 0;
                            if (int.TryParse((string)Row[prop.Name], out tal))
                            {
                                prop.SetValue(item, tal, null);
                            }
                        }
                    }
                    else if (prop.CanWrite && prop.PropertyType.IsAssignableFrom(typeof(DateTime)))
                    {
                        if (typeof(DateTime).IsAssignableFrom(Row[prop.Name].GetType()))
                        {
                            prop.SetValue(item, (DateTime)Row[prop.Name], null);
                        }
                    }
                }
            }

            // indsæt egenskaber som indlejrede klasser
            foreach (PropertyInfo prop in pi)
            {
                if (!prop.PropertyType.IsPublic || !prop.CanRead || !prop.CanWrite) { continue; }
                // Each nested property runs its own query with item as parent. A list of 50 rows
                // with one nested property costs 50 extra queries.
                if (!Row.Table.Columns.Contains(prop.Name))
                {
                    if (prop.PropertyType.IsClass)
                    {
                        // The first generic argument is taken as the element type. The List<X>
                        // returned by GetList must be assignable to the property's declared type.
                        if (prop.PropertyType.IsGenericType)
                        {
                            Type genType = prop.PropertyType.GetGenericArguments()[0];
                            Type genClassType = typeof(SQLFactory<>).MakeGenericType(new Type[] { genType });

                            object[] oP = new object[] { Database, TypeQueryDictionary };
                            object o = Activator.CreateInstance(genClassType, oP);
                            object obj = genClassType.GetMethod("GetList", new Type[] { typeof(object) }).Invoke(o, new object[] { item });

                            prop.SetValue(item, obj, null);
                        }
                        else
                        {
                            // Get returns the first row, or null when the script finds no rows or
                            // has no mapping.
                            Type genType = prop.PropertyType;
                            Type genClassType = typeof(SQLFactory<>).MakeGenericType(new Type[] { genType });

                            object[] oP = new object[] { Database, TypeQueryDictionary };
                            object o = Activator.CreateInstance(genClassType, oP);
                            object obj = genClassType.GetMethod("Get", new Type[] { typeof(object) }).Invoke(o, new object[] { item });

                            prop.SetValue(item, obj, null);
                        }
                    }
                }
            }

            // Any public field with a generic type is loaded, using its first type argument.
            // Parent is typed object, so it is never loaded here.
            foreach (FieldInfo fi in item.GetType().GetFields())
            {
                if (fi.FieldType.IsGenericType)
                {
                    Type genType = fi.FieldType.GetGenericArguments()[0];
                    Type genClassType = typeof(SQLFactory<>).MakeGenericType(new Type[] { genType });

                    object[] oP = new object[] { Database, TypeQueryDictionary };
                    object o = Activator.CreateInstance(genClassType, oP);

                    object obj = genClassType.GetMethod("GetList", new Type[] { typeof(object) }).Invoke(o, new object[] { item });
                    fi.SetValue(item, obj);
                }
            }
        }

        /// <summary>
        /// Henter udtrægsscriptet ud fra typenavet. Hvis typenavet har forældrenavne, er der brug forælder. Eks. Plugin.Modul, for modulerne under pluginadministrationen.
        /// Hvis ikke der er brug for forældre, er der brug for datawarehouse navnet, eks. EDW_TRANSFORM.ModulDS
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="t"></param>
        /// <param name="postfix"></param>
        /// <returns></returns>
        private string GetQuery(string prefix, Type t, string postfix)
        {
            // An unmapped key yields an empty string. Callers treat that as "nothing to load", not
            // as an error.
            string query = string.Empty;
            if (TypeQueryDictionary != null)
            {
                if (TypeQueryDictionary.ContainsKey(prefix + t.Name + postfix))
                {
                    query = TypeQueryDictionary[prefix + t.Name + postfix];
                }
            }
            else
            {
                throw new SQLException("TypeQueryDictionary property er null på " + this.GetType().Name);
            }
            return query;
        }
        
        
        /// <summary>
        /// Henter en liste med objekter vha. af udtrækssqlscripts. Hvis scriptet min. indeholder et id, skal parent objektet med. 
        /// </summary>
        /// <returns></returns>
        public List<T> GetList()
        {
            List<T> result = new List<T>();
            DataSet ds = null;
            // Key is "<DataWareHouseType name>.<T name>.GetList", e.g. "<type>.Modul.GetList".
            string type = System.Enum.GetName(typeof(DataWareHouseType), Database.DataWareHouseType) + ".";
            Query = GetQuery(type, typeof(T), ".GetList");
            // An empty query returns an empty list without touching the database.
            if (!string.IsNullOrEmpty(Query))
            {
                try
                {
                    // Only the first table of the DataSet is read. Any further result sets are
                    // ignored.
                    ds = Database.ExecuteWithResultsAsDataSet(Query);
                    int tableIndex = 0;
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[tableIndex].Rows.Count > 0)
                    {
                        //Definerer et nyt objekt af den passende type og instantierer dynamisk classType med datarækkens børnobjekter.
                        foreach (DataRow dr in ds.Tables[tableIndex].Rows)
                        {
                            T row = (T)Activator.CreateInstance(typeof(T));
                            Read(row, dr);
                            result.Add(row);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures from Read and from nested loads also end up here, wrapped with the
                    // text of this query.
                    throw new SQLException("Fejl i eksekvering af SQL scriptet (GetList): \"" + Query + "\".", ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Henter en liste med objekter vha. af udtrækssqlscripts. Hvis scriptet min. indeholder et id, skal parent objektet med. 
        /// </summary>
        /// <param name="parent">Her ligger den selekterede pluginmodul. Pluginmodullet indeholder det ting, som holder styr på, at der returneres et databaseobjekt.</param>
        /// <returns></returns>
        public List<T> GetList(object parent)
        {
            List<T> result = new List<T>();
            DataSet ds = null;
            // With a parent of class Plugin that has no Parent field and T = Modul, the key is
            // "<type>.Plugin.Modul.GetList".
            string type = System.Enum.GetName(typeof(DataWareHouseType), Database.DataWareHouseType) + "." + CalcTypeMappingName(parent) + ".";
            //Indlæser udtrækssqlscripts ud fra typenavet (eks SSISConfigDS.GetList).
            //Hvis typenavn til object indeholder . er der forældre, eks. modulrække har pluginforælderen. Hvis der er forældre skal forældrenavnet tilføjes i begyndelsen på typenavnet (eks Plugin.Modul).
            Query = GetQuery(type, typeof(T), ".GetList");
            try
            {
                //Finder og udskifter parameternavenet med den passende parameter fra parentobjektet
                string CalcedQuery = CalcQuery(parent, Query);
                if (!string.IsNullOrEmpty(CalcedQuery))
                {
                    ds = Database.ExecuteWithResultsAsDataSet(CalcedQuery);

                    int tableIndex = 0;
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[tableIndex].Rows.Count > 0)
                    {
                        //Definerer et nyt objekt af den passende type og instantierer dynamisk classType med datarækkens børnobjekter.
                        foreach (DataRow dr in ds.Tables[tableIndex].Rows)
                        {
                            T row = (T)Activator.CreateInstance(typeof(T));
                            // Parent is assigned before Read, so nested queries started from Read
                            // can follow the chain upward for mapping names and # tokens.
                            FieldInfo fi = row.GetType().GetField("Parent");
                            if (fi != null)
                            {
                                if (fi.IsPublic)
                                    fi.SetValue(row, parent);
                            }
                            Read(row, dr);
                            result.Add(row);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new SQLException("Fejl i eksekvering af SQL scriptet (GetList): \"" + Query + "\".", ex);
            }
            return result;
        }

        /// <summary>
        /// Henter en liste med objekter vha. af udtrækssqlscripts. 
        /// Typenavnet skal være mappet ind i dictionaryet i GARRORIOContext til udtrækssqlscriptet (eks. SSISConfigDS.GetList).
        /// Hvis scriptet min. indeholder et id, skal parent objektet med. 
        /// </summary>
        /// <returns></returns>
        public T Get(object parent)
        {
            T result = default(T);

            // Every row is still loaded, including nested objects. Rows after the first are
            // discarded. An empty result gives default(T).
            List<T> list = GetList(parent);
            if (list.Count > 0)
            {
                result = list[0];
            }
            return result;
        }

        public T Get()
        {
            T result = default(T);

            List<T> list = GetList();
            if (list.Count > 0)
            {
                result = list[0];
            }
            return result;
        }

        /// <summary>
        /// Mapper en key property til ønskede properties.
        /// </summary>
        /// <param name="keyProperty"></param>
        /// <returns></returns>
		public Dictionary<U, T> GetDictionary<U>(string keyProperty)
        {
            Dictionary<U, T> result = new Dictionary<U, T>();
            List<T> list = GetList();

            foreach (T li in list)
            {
                // keyProperty must name a public property of T. A null value throws
                // NullReferenceException. The type test uses the runtime type, so an int property
                // passes with U = object but fails with U = long.
                PropertyInfo p = typeof(T).GetProperty(keyProperty);

                if (typeof(U).IsAssignableFrom(p.GetValue(li, null).GetType()))
                {
                    U key = (U)p.GetValue(li, null);
                    // A duplicate key aborts the whole call with FormatException. No partial
                    // dictionary is returned.
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, li);
                    }
                    else
                    {
                        throw new GARRORIO.Common.Exceptions.FormatException("Den valgte property " + keyProperty + " skal indeholde unikke værdier. Værdien " + key.ToString() + " er allerede anvendt.");
                    }
                }
                else
                {
                    throw new GARRORIO.Common.Exceptions.FormatException("Den valgte property " + keyProperty + " passer ikke med typen " + typeof(U).Name + ". Propertytypen har typen " + p.GetValue(li, null).GetType());
                }
            }
            return result;
        }

        /// <summary>
        /// Mapper en key property til ønskede properties.
        /// </summary>
        /// <param name="keyProperty"></param>
        /// <param name="valueProperty"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetDictionary(string keyProperty, string valueProperty)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            List<T> list = GetList();

            foreach (T li in list)
            {
                PropertyInfo p = typeof(T).GetProperty(keyProperty);
                PropertyInfo u = typeof(T).GetProperty(valueProperty);

                if (typeof(string).IsAssignableFrom(p.GetValue(li, null).GetType()))
                {
                    string key = (string)p.GetValue(li, null);

                    string o = string.Empty;

                    // A value that is not a string, or a null value, is stored as an empty string.
                    if (u.GetValue(li, null) is string)
                    {
                        o = (string)u.GetValue(li, null);
                    }

                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, o);
                    }
                    else
                    {
                        throw new GARRORIO.Common.Exceptions.FormatException("Den valgte property " + keyProperty + " skal indeholde unikke værdier. Værdien " + o.ToString() + " er allerede anvendt.");
                    }
                }
                else
                {
                    throw new GARRORIO.Common.Exceptions.FormatException("Den valgte key property " + keyProperty + " passer ikke med typen System.string" +
                        " eller key property " + valueProperty + " passer ikke med typen System.string." +
                        " Key propertytypen har typen " + p.GetValue(li, null).GetType() + "" +
                        " og Value propertytypen har typen " + u.GetValue(li, null)?.GetType());
                }
            }
            return result;
        }

        /// <summary>
        /// Finder og udskifter parameternavenet med den passende parameter fra parentobjektet.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="sqlQuery"></param>
        /// <returns></returns>
        public string CalcQuery(object parent, string sqlQuery)
        {
            //Udtrækssqlscriptet opdateres med parameter-ID-on. Eks. for modulerne indsættes pluginComponentID. 
            //Parameteren findes ved at på parenten, der kontrolleres at parameterens identifikator (#) findes i sqlquery.
            //Der er mulighed for, at et udtrækssqlscript godt må være afhængig af mere end en forælder.
            string calcQuery = sqlQuery;

            // Indsætter parameterne i det fundne query
            foreach (PropertyInfo pi in parent.GetType().GetProperties())
            {
                // Tokens have the form "#PropertyName#" and match case-sensitively. For example,
                // #ID# takes the value of the parent's ID property.
                if (calcQuery.Contains("#" + pi.Name + "#"))
                {
                    calcQuery = GARRORIO.Common.Functions.AddSQLParameterObject(calcQuery, "#" + pi.Name + "#", pi.GetValue(parent, null));
                }
            }
            // Findes der en forælder kaldes metoden igen med forælderen og forespørgslen
            FieldInfo Temp = parent.GetType().GetField("Parent");
            if (Temp != null)
            {
                calcQuery = CalcQuery(Temp.GetValue(parent), calcQuery);
            }

            return calcQuery;
        }

        /// <summary>
        /// Hent en sorteret liste med en givet komperator.
        /// </summary>
        /// <param name="comparer"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        public List<T> GetSortedList(IComparer<T> comparer)
        {
            // Checked before any query runs, so a null comparer costs no database call.
            if (comparer == null) 
            {
                throw new ArgumentNullException("comparer", $"Comparer is null.");
            }

            List<T> list = GetList();

            if (list != null)
            {
                list.Sort(comparer);
            }

            return list;
        }
    }
}
