// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: cubes with their cube dimensions, measure groups, perspectives and error configuration.
using System;

namespace Microsoft.AnalysisServices
{
    /// <summary>A cube of a database.</summary>
    public class Cube : NamedComponent
    {
        private readonly CubeDimensionCollection _dimensions;
        private readonly MeasureGroupCollection _measureGroups;
        private readonly PerspectiveCollection _perspectives;
        private readonly ActionCollection _actions;
        private readonly CubePermissionCollection _cubePermissions;

        internal Cube()
        {
            _dimensions = new CubeDimensionCollection(this);
            _measureGroups = new MeasureGroupCollection(this);
            _perspectives = new PerspectiveCollection(this);
            _actions = new ActionCollection(this);
            _cubePermissions = new CubePermissionCollection(this);
        }

        /// <summary>The description.</summary>
        public string Description { get; set; }

        /// <summary>The cube dimensions (each refers to a database dimension).</summary>
        public CubeDimensionCollection Dimensions
        {
            get { return _dimensions; }
        }

        /// <summary>The measure groups.</summary>
        public MeasureGroupCollection MeasureGroups
        {
            get { return _measureGroups; }
        }

        /// <summary>The perspectives.</summary>
        public PerspectiveCollection Perspectives
        {
            get { return _perspectives; }
        }

        /// <summary>The actions.</summary>
        public ActionCollection Actions
        {
            get { return _actions; }
        }

        /// <summary>The roles' permissions on the cube.</summary>
        public CubePermissionCollection CubePermissions
        {
            get { return _cubePermissions; }
        }

        /// <summary>What processing does about errors (null: the server's defaults).</summary>
        public ErrorConfiguration ErrorConfiguration { get; set; }

        /// <summary>Removes the cube from its database, on the server too.</summary>
        public void Drop()
        {
            Database db = ParentDatabase;
            if (db == null)
            {
                throw new InvalidOperationException("The cube '" + Name + "' is not part of a database.");
            }
            db.Cubes.Remove(this);
            db.Save();
        }

        /// <summary>Writes the cube (the stand-in writes its whole database) to the server.</summary>
        public void Update(UpdateOptions options)
        {
            SaveDatabase();
        }
    }

    /// <summary>The cubes of a database.</summary>
    public sealed class CubeCollection : NamedComponentCollection<Cube>
    {
        internal CubeCollection(Database owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new cube of that name (and that name as ID when it is free).</summary>
        public Cube Add(string name)
        {
            return AddNamed(new Cube { Name = name });
        }
    }

    /// <summary>A database dimension as used in a cube.</summary>
    public class CubeDimension : NamedComponent
    {
        /// <summary>A cube dimension for the database dimension dimensionId, with its own name and ID.</summary>
        public CubeDimension(string dimensionId, string name, string id)
        {
            DimensionID = dimensionId;
            Name = name;
            ID = id;
        }

        internal CubeDimension()
        {
        }

        /// <summary>The database dimension, found in the cube's database; null when there is none.</summary>
        public Dimension Dimension
        {
            get
            {
                Database db = ParentDatabase;
                return db == null ? null : db.Dimensions.Find(DimensionID);
            }
        }

        internal string DimensionID { get; set; }
    }

    /// <summary>The dimensions of a cube.</summary>
    public sealed class CubeDimensionCollection : NamedComponentCollection<CubeDimension>
    {
        internal CubeDimensionCollection(Cube owner)
            : base(owner)
        {
        }

        /// <summary>Adds the cube dimension.</summary>
        public void Add(CubeDimension dimension)
        {
            AddNamed(dimension);
        }
    }

    /// <summary>A measure group of a cube.</summary>
    public class MeasureGroup : NamedComponent
    {
        private readonly MeasureGroupDimensionCollection _dimensions;

        internal MeasureGroup()
        {
            _dimensions = new MeasureGroupDimensionCollection(this);
        }

        /// <summary>How the measure group relates to the cube's dimensions.</summary>
        public MeasureGroupDimensionCollection Dimensions
        {
            get { return _dimensions; }
        }

        /// <summary>Removes the measure group from its cube (and from the cube's perspectives), on the server too.</summary>
        public void Drop(DropOptions options)
        {
            Cube cube = Parent as Cube;
            Database db = ParentDatabase;
            if (cube == null || db == null)
            {
                throw new InvalidOperationException("The measure group '" + Name + "' is not part of a cube of a database.");
            }
            cube.MeasureGroups.Remove(this);
            foreach (Perspective perspective in cube.Perspectives)
            {
                DatabaseXml.RemoveIds(perspective.MeasureGroups, ID);
            }
            db.Save();
        }
    }

    /// <summary>The measure groups of a cube.</summary>
    public sealed class MeasureGroupCollection : NamedComponentCollection<MeasureGroup>
    {
        internal MeasureGroupCollection(Cube owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new measure group of that name.</summary>
        public MeasureGroup Add(string name)
        {
            return AddNamed(new MeasureGroup { Name = name });
        }
    }

    /// <summary>The relation of a measure group to one cube dimension.</summary>
    public abstract class MeasureGroupDimension : ModelComponent
    {
        internal MeasureGroupDimension()
        {
            AttributeList = new MeasureGroupAttributeCollection(this);
        }

        /// <summary>The ID of the cube dimension.</summary>
        public string CubeDimensionID { get; set; }

        /// <summary>The database dimension behind the cube dimension; null when it cannot be found.</summary>
        public Dimension Dimension
        {
            get
            {
                CubeDimension cubeDimension = FindCubeDimension();
                return cubeDimension == null ? null : cubeDimension.Dimension;
            }
        }

        internal MeasureGroupAttributeCollection AttributeList { get; private set; }

        /// <summary>The cube dimension's name (its ID when it cannot be found).</summary>
        public override string ToString()
        {
            CubeDimension cubeDimension = FindCubeDimension();
            return cubeDimension == null ? CubeDimensionID : cubeDimension.Name;
        }

        private CubeDimension FindCubeDimension()
        {
            MeasureGroup measureGroup = Parent as MeasureGroup;
            Cube cube = measureGroup == null ? null : measureGroup.Parent as Cube;
            return cube == null ? null : cube.Dimensions.Find(CubeDimensionID);
        }
    }

    /// <summary>A measure group dimension joined directly to the fact table.</summary>
    public class RegularMeasureGroupDimension : MeasureGroupDimension
    {
        /// <summary>A regular relation to the cube dimension of that ID.</summary>
        public RegularMeasureGroupDimension(string cubeDimensionId)
        {
            CubeDimensionID = cubeDimensionId;
        }

        /// <summary>The attributes that bind the dimension to the measure group.</summary>
        public MeasureGroupAttributeCollection Attributes
        {
            get { return AttributeList; }
        }
    }

    /// <summary>A measure group dimension reached through another (intermediate) cube dimension.</summary>
    public class ReferenceMeasureGroupDimension : MeasureGroupDimension
    {
        /// <summary>A reference relation; set its IDs before use.</summary>
        public ReferenceMeasureGroupDimension()
        {
        }

        /// <summary>The ID of the cube dimension that leads to this one.</summary>
        public string IntermediateCubeDimensionID { get; set; }

        /// <summary>The attribute of the intermediate dimension that joins to this one.</summary>
        public string IntermediateGranularityAttributeID { get; set; }

        /// <summary>The attributes that bind the dimension to the measure group.</summary>
        public MeasureGroupAttributeCollection Attributes
        {
            get { return AttributeList; }
        }
    }

    /// <summary>The dimensions of a measure group.</summary>
    public sealed class MeasureGroupDimensionCollection : ModelCollection<MeasureGroupDimension>
    {
        internal MeasureGroupDimensionCollection(MeasureGroup owner)
            : base(owner)
        {
        }

        /// <summary>Adds the measure group dimension.</summary>
        public void Add(MeasureGroupDimension dimension)
        {
            AddItem(dimension);
        }
    }

    /// <summary>A dimension attribute as bound to a measure group.</summary>
    public class MeasureGroupAttribute : ModelComponent
    {
        internal MeasureGroupAttribute(string attributeId)
        {
            AttributeID = attributeId;
        }

        /// <summary>The kind of binding.</summary>
        public MeasureGroupAttributeType Type { get; set; }

        internal string AttributeID { get; private set; }
    }

    /// <summary>The attributes of a measure group dimension.</summary>
    public sealed class MeasureGroupAttributeCollection : ModelCollection<MeasureGroupAttribute>
    {
        internal MeasureGroupAttributeCollection(MeasureGroupDimension owner)
            : base(owner)
        {
        }

        /// <summary>Adds a binding of the attribute of that ID.</summary>
        public MeasureGroupAttribute Add(string attributeId)
        {
            MeasureGroupAttribute attribute = new MeasureGroupAttribute(attributeId);
            AddItem(attribute);
            return attribute;
        }
    }

    /// <summary>A perspective of a cube: the measure groups and dimensions it shows.</summary>
    public class Perspective : NamedComponent
    {
        private readonly IdCollection _measureGroups = new IdCollection();
        private readonly PerspectiveDimensionCollection _dimensions;

        internal Perspective()
        {
            _dimensions = new PerspectiveDimensionCollection(this);
        }

        /// <summary>The IDs of the measure groups it shows.</summary>
        public IdCollection MeasureGroups
        {
            get { return _measureGroups; }
        }

        /// <summary>The cube dimensions it shows.</summary>
        public PerspectiveDimensionCollection Dimensions
        {
            get { return _dimensions; }
        }

        /// <summary>Removes the perspective from its cube, on the server too.</summary>
        public void Drop(DropOptions options)
        {
            Cube cube = Parent as Cube;
            Database db = ParentDatabase;
            if (cube == null || db == null)
            {
                throw new InvalidOperationException("The perspective '" + Name + "' is not part of a cube of a database.");
            }
            cube.Perspectives.Remove(this);
            db.Save();
        }
    }

    /// <summary>The perspectives of a cube.</summary>
    public sealed class PerspectiveCollection : NamedComponentCollection<Perspective>
    {
        internal PerspectiveCollection(Cube owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new perspective of that name.</summary>
        public Perspective Add(string name)
        {
            return AddNamed(new Perspective { Name = name });
        }
    }

    /// <summary>A cube dimension as shown in a perspective.</summary>
    public class PerspectiveDimension : ModelComponent
    {
        private readonly IdCollection _attributes = new IdCollection();

        /// <summary>The cube dimension of that ID.</summary>
        public PerspectiveDimension(string cubeDimensionId)
        {
            CubeDimensionID = cubeDimensionId;
        }

        /// <summary>The IDs of the attributes shown.</summary>
        public IdCollection Attributes
        {
            get { return _attributes; }
        }

        internal string CubeDimensionID { get; private set; }
    }

    /// <summary>The dimensions of a perspective.</summary>
    public sealed class PerspectiveDimensionCollection : ModelCollection<PerspectiveDimension>
    {
        internal PerspectiveDimensionCollection(Perspective owner)
            : base(owner)
        {
        }

        /// <summary>Adds the perspective dimension.</summary>
        public void Add(PerspectiveDimension dimension)
        {
            AddItem(dimension);
        }
    }

    /// <summary>What processing does about errors in the data.</summary>
    public class ErrorConfiguration
    {
        /// <summary>The server's defaults.</summary>
        public ErrorConfiguration()
        {
        }

        /// <summary>What to do about a fact row whose dimension key is not found.</summary>
        public ErrorOption KeyNotFound { get; set; }
    }
}
