// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: database dimensions, their attributes and the column bindings (DataItem) they use.
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace Microsoft.AnalysisServices
{
    /// <summary>A database dimension.</summary>
    public class Dimension : NamedComponent
    {
        private readonly DimensionAttributeCollection _attributes;

        internal Dimension()
        {
            _attributes = new DimensionAttributeCollection(this);
        }

        /// <summary>The attributes, in the order added.</summary>
        public DimensionAttributeCollection Attributes
        {
            get { return _attributes; }
        }

        /// <summary>The kind of dimension.</summary>
        public DimensionType Type { get; set; }

        /// <summary>Whether the unknown member is shown.</summary>
        public UnknownMemberBehavior UnknownMember { get; set; }

        /// <summary>The data source view the dimension reads from.</summary>
        public DataSourceViewBinding Source { get; set; }

        /// <summary>How the dimension is stored.</summary>
        public DimensionStorageMode StorageMode { get; set; }

        /// <summary>The caption of the All member.</summary>
        public string AttributeAllMemberName { get; set; }

        /// <summary>Writes the dimension (the stand-in writes its whole database) to the server.</summary>
        public void Update()
        {
            SaveDatabase();
        }

        /// <summary>Removes the dimension from its database; fails when a cube uses it.</summary>
        public void Drop()
        {
            Drop(DropOptions.Default);
        }

        /// <summary>
        /// Removes the dimension from its database, on the server too. With Default it fails when a
        /// cube uses it; with IgnoreFailures the cubes' references to it go with it.
        /// </summary>
        public void Drop(DropOptions options)
        {
            Database db = ParentDatabase;
            if (db == null)
            {
                throw new InvalidOperationException("The dimension '" + Name + "' is not part of a database.");
            }
            List<KeyValuePair<Cube, CubeDimension>> uses = new List<KeyValuePair<Cube, CubeDimension>>();
            foreach (Cube cube in db.Cubes)
            {
                foreach (CubeDimension cubeDimension in cube.Dimensions)
                {
                    if (string.Equals(cubeDimension.DimensionID, ID, StringComparison.OrdinalIgnoreCase))
                    {
                        uses.Add(new KeyValuePair<Cube, CubeDimension>(cube, cubeDimension));
                    }
                }
            }
            if (uses.Count > 0 && options == DropOptions.Default)
            {
                throw new InvalidOperationException("The dimension '" + Name + "' cannot be dropped: the cube '" + uses[0].Key.Name + "' uses it.");
            }
            foreach (KeyValuePair<Cube, CubeDimension> use in uses)
            {
                RemoveCubeDimension(use.Key, use.Value.ID);
            }
            db.Dimensions.Remove(this);
            db.Save();
        }

        /// <summary>Removes a cube dimension and what refers to it in its cube.</summary>
        private static void RemoveCubeDimension(Cube cube, string cubeDimensionId)
        {
            cube.Dimensions.Remove(cube.Dimensions.Find(cubeDimensionId));
            foreach (MeasureGroup measureGroup in cube.MeasureGroups)
            {
                List<MeasureGroupDimension> gone = new List<MeasureGroupDimension>();
                foreach (MeasureGroupDimension dimension in measureGroup.Dimensions)
                {
                    ReferenceMeasureGroupDimension reference = dimension as ReferenceMeasureGroupDimension;
                    if (string.Equals(dimension.CubeDimensionID, cubeDimensionId, StringComparison.OrdinalIgnoreCase)
                        || (reference != null && string.Equals(reference.IntermediateCubeDimensionID, cubeDimensionId, StringComparison.OrdinalIgnoreCase)))
                    {
                        gone.Add(dimension);
                    }
                }
                foreach (MeasureGroupDimension dimension in gone)
                {
                    measureGroup.Dimensions.Remove(dimension);
                }
            }
            foreach (Perspective perspective in cube.Perspectives)
            {
                List<PerspectiveDimension> gone = new List<PerspectiveDimension>();
                foreach (PerspectiveDimension dimension in perspective.Dimensions)
                {
                    if (string.Equals(dimension.CubeDimensionID, cubeDimensionId, StringComparison.OrdinalIgnoreCase))
                    {
                        gone.Add(dimension);
                    }
                }
                foreach (PerspectiveDimension dimension in gone)
                {
                    perspective.Dimensions.Remove(dimension);
                }
            }
        }
    }

    /// <summary>The dimensions of a database.</summary>
    public sealed class DimensionCollection : NamedComponentCollection<Dimension>
    {
        internal DimensionCollection(Database owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new dimension of that name (and that name as ID when it is free).</summary>
        public Dimension Add(string name)
        {
            return AddNamed(new Dimension { Name = name });
        }
    }

    /// <summary>An attribute of a dimension.</summary>
    public class DimensionAttribute : NamedComponent
    {
        private readonly DataItemCollection _keyColumns = new DataItemCollection();

        internal DimensionAttribute()
        {
            AttributeHierarchyVisible = true;
        }

        /// <summary>The attribute's role (key, regular, parent).</summary>
        public AttributeUsage Usage { get; set; }

        /// <summary>How its members are ordered.</summary>
        public OrderBy OrderBy { get; set; }

        /// <summary>The kind of attribute.</summary>
        public AttributeType Type { get; set; }

        /// <summary>Whether its hierarchy is shown.</summary>
        public bool AttributeHierarchyVisible { get; set; }

        /// <summary>Whether non-leaf members show their own data (parent attributes).</summary>
        public MembersWithData MembersWithData { get; set; }

        /// <summary>How the levels of a parent-child hierarchy are named ("*" is the level number).</summary>
        public string NamingTemplate { get; set; }

        /// <summary>The columns of the member key.</summary>
        public DataItemCollection KeyColumns
        {
            get { return _keyColumns; }
        }

        /// <summary>The column of the member name.</summary>
        public DataItem NameColumn { get; set; }
    }

    /// <summary>The attributes of a dimension.</summary>
    public sealed class DimensionAttributeCollection : NamedComponentCollection<DimensionAttribute>
    {
        internal DimensionAttributeCollection(Dimension owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new attribute of that name (and that name as ID when it is free).</summary>
        public DimensionAttribute Add(string name)
        {
            return AddNamed(new DimensionAttribute { Name = name });
        }
    }

    /// <summary>A column of a data source view table, with its data type.</summary>
    public class DataItem
    {
        /// <summary>The column of that table, of that type.</summary>
        public DataItem(string tableId, string columnId, OleDbType dataType)
        {
            TableID = tableId;
            ColumnID = columnId;
            DataType = dataType;
        }

        /// <summary>The column of that table; its type is not given.</summary>
        public DataItem(string tableId, string columnId)
        {
            TableID = tableId;
            ColumnID = columnId;
        }

        internal string TableID { get; private set; }

        internal string ColumnID { get; private set; }

        internal OleDbType? DataType { get; private set; }
    }

    /// <summary>The key columns of an attribute.</summary>
    public sealed class DataItemCollection : ModelCollection<DataItem>
    {
        internal DataItemCollection()
            : base(null)
        {
        }

        /// <summary>Adds the column.</summary>
        public void Add(DataItem item)
        {
            AddItem(item);
        }
    }

    /// <summary>Turns .NET types into the OLE DB types that Analysis Services takes.</summary>
    public static class OleDbTypeConverter
    {
        /// <summary>The OLE DB type for a column of that .NET type (text for any other type).</summary>
        public static OleDbType GetRestrictedOleDbType(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return OleDbType.Boolean;
                case TypeCode.SByte:
                    return OleDbType.TinyInt;
                case TypeCode.Byte:
                    return OleDbType.UnsignedTinyInt;
                case TypeCode.Int16:
                    return OleDbType.SmallInt;
                case TypeCode.UInt16:
                    return OleDbType.UnsignedSmallInt;
                case TypeCode.Int32:
                    return OleDbType.Integer;
                case TypeCode.UInt32:
                    return OleDbType.UnsignedInt;
                case TypeCode.Int64:
                    return OleDbType.BigInt;
                case TypeCode.UInt64:
                    return OleDbType.UnsignedBigInt;
                case TypeCode.Single:
                    return OleDbType.Single;
                case TypeCode.Double:
                    return OleDbType.Double;
                case TypeCode.Decimal:
                    return OleDbType.Currency;
                case TypeCode.DateTime:
                    return OleDbType.Date;
                default:
                    return type == typeof(byte[]) ? OleDbType.Binary : OleDbType.WChar;
            }
        }
    }

    /// <summary>Names the data source view a dimension reads from.</summary>
    public class DataSourceViewBinding
    {
        /// <summary>The data source view of that ID.</summary>
        public DataSourceViewBinding(string dataSourceViewId)
        {
            DataSourceViewID = dataSourceViewId;
        }

        internal string DataSourceViewID { get; private set; }
    }
}
