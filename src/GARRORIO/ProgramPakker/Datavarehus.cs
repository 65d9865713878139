/*
 * Loads the data warehouse list from the System_HentListDatavarehus procedure and exposes each row
 * as a typed object. DatavarehusManager creates a DatavarehusDB, which runs the command through
 * the supplied ISQLDatabase. DatavarehusDB wraps each row of the first result table in a
 * Datavarehus and gathers them in a DatavarehusCollection. The manager returns the whole list,
 * filters it to entries whose type name contains "datamart", or searches it for a named entry
 * whose type name contains "edv". Every manager call runs the query again and nothing is cached.
 * Each Datavarehus reads and writes its values straight through the DataRow it holds.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using GARRORIO.Framework.Interface;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.ProgramPakker
{
    /// <summary>
    /// Typed view over one result row. The getters cast the column value, and a DBNull cell is
    /// turned into a default value instead of an exception, except for ErAktuelleDB.
    /// </summary>
    public class Datavarehus
    {
        #region Fields (1) 

        /// <summary>
        /// Reference to the row inside the loaded DataSet, so setters change that row itself and
        /// any other holder of the same row sees the change.
        /// </summary>
        private DataRow row;

        #endregion Fields 

        #region Constructors (1) 

        public Datavarehus(DataRow dr)
        {
            this.row = dr;
        }

        #endregion Constructors 

        #region Properties (8) 

        public int DatavarehusID
        {
            get
            {
                try
                {
                    // Casting a DBNull cell to int throws InvalidCastException, which is caught
                    // and becomes 0. A column name missing from the table still throws
                    // ArgumentException from the DataRow indexer.
                    return (int)row["DatavarehusID"];
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
            }
            set
            {
                this.row["DatavarehusID"] = value;
            }
        }

        public string DatavarehusNavn
        {
            get
            {
                try
                {
                    return (string)row["DatavarehusNavn"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["DatavarehusNavn"] = value;
            }
        }

        public int DatavarehusTypeID
        {
            get
            {
                try
                {
                    return (int)row["DatavarehusTypeID"];
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
            }
            set
            {
                this.row["DatavarehusTypeID"] = value;
            }
        }

        public Boolean ErAktuelleDB
        {
            get
            {
                // There is no catch here, so a DBNull value in this column reaches the caller as
                // InvalidCastException.
                return (Boolean)row["ErAktuelleDB"];
            }
            set
            {
                this.row["ErAktuelleDB"] = value;
            }
        }

        public string DatavarehusTypeNavn
        {
            get
            {
                try
                {
                    return (string)row["DatavarehusTypeNavn"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["DatavarehusTypeNavn"] = value;
            }
        }

        public string DatavarehusTypeBeskrivelse
        {
            get
            {
                try
                {
                    return (string)row["DatavarehusTypeBeskrivelse"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["DatavarehusTypeBeskrivelse"] = value;
            }
        }

        #endregion Properties 
    }

    public class DatavarehusCollection
        : Collection<Datavarehus>
    {
        #region Constructors (1) 

        public DatavarehusCollection() : base() { }
        /// <summary>
        /// Copies the given items into a new List&lt;T&gt;, so later changes to initialList do not
        /// affect this collection.
        /// </summary>
        public DatavarehusCollection(IList<Datavarehus> initialList) : base(new List<Datavarehus>(initialList)) { }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public void Sort(IComparer<Datavarehus> comparer)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer", "Comparer is null.");
            }

            // Collection<T> backs its parameterless constructor with a List<T>, and the other
            // constructor passes one in. The cast therefore succeeds for both, and the sort
            // reorders the collection in place.
            List<Datavarehus> list = Items as List<Datavarehus>;

            if (list == null)
            {
                return;
            }

            list.Sort(comparer);
        }

        #endregion Methods 
    }

    public class DatavarehusDB
    {
        #region Constants (1) 

        private const string cSystemHentListDatavarehusProcedureName = "EXEC System_HentListDatavarehus";

        #endregion Constants 

        #region Constructors (1) 

        public DatavarehusDB()
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public DatavarehusCollection GetList(ISQLDatabase edvDatabase)
        {
            DatavarehusCollection Datavarehuslist = new DatavarehusCollection();
            DataSet ds = null;
            string executeString = string.Empty;

            try
            {
                executeString = DatavarehusDB.cSystemHentListDatavarehusProcedureName;

                ds = edvDatabase.ExecuteWithResultsAsDataSet(executeString);
                const int tableIndex = 0;
                // Returns an empty collection, not null, when the DataSet is null, has no tables
                // or its first table has no rows.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[tableIndex].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[tableIndex].Rows)
                    {
                        Datavarehus DatavarehusItem = new Datavarehus(dr);
                        Datavarehuslist.Add(DatavarehusItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the try block, including a null edvDatabase, is rethrown as
                // SQLException carrying the executed command text and the original exception.
                throw new SQLException("Fejl i eksekvering af SQL scriptet (Datavarehus): \"" + executeString + "\".", ex);
            }

            return Datavarehuslist;
        }

        #endregion Methods 
    }
    public class DatavarehusManager
    {
        #region Constructors (1) 

        public DatavarehusManager()
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public DatavarehusCollection GetList(ISQLDatabase edvDatabase)
        {
            DatavarehusDB Datavarehusdb = new DatavarehusDB();
            return Datavarehusdb.GetList(edvDatabase);
        }

        public DatavarehusCollection GetListDatamarts(ISQLDatabase edvDatabase)
        {
            DatavarehusDB Datavarehusdb = new DatavarehusDB();

            DatavarehusCollection DVitemlistOriginal = Datavarehusdb.GetList(edvDatabase);
            DatavarehusCollection DVitemlist = new DatavarehusCollection();

            foreach (Datavarehus DVitem in DVitemlistOriginal)
            {
                // Case-insensitive substring test on the type name, so for example "Datamart Salg"
                // and "DATAMART" both match, while an empty type name from a DBNull cell does not.
                if (DVitem.DatavarehusTypeNavn.ToLower().Contains("datamart"))
                {
                    DVitemlist.Add(DVitem);
                }
            }

            return DVitemlist;
        }

        public bool CheckDatabaseIsEDVdatabase(ISQLDatabase edvDatabase, string edvDatabaseName)
        {
            bool result = false;

            DatavarehusDB Datavarehusdb = new DatavarehusDB();
            DatavarehusCollection DVitemlistOriginal = Datavarehusdb.GetList(edvDatabase);

            foreach (Datavarehus DVitem in DVitemlistOriginal)
            {
                // The warehouse name must match exactly and case-sensitively, while the type name
                // only needs to contain "edv" in any case. The loop stops at the first entry that
                // satisfies both tests, and the method returns false when none does.
                if ((edvDatabaseName == DVitem.DatavarehusNavn) && (DVitem.DatavarehusTypeNavn.ToLower().Contains("edv")))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        #endregion Methods 
    }
}
