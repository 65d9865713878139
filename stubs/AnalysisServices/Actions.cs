// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: cube actions (URL and drillthrough) and the attribute bindings of drillthrough columns.
namespace Microsoft.AnalysisServices
{
    /// <summary>An action of a cube.</summary>
    public abstract class Action : NamedComponent
    {
        internal Action()
        {
        }

        /// <summary>The kind of action.</summary>
        public abstract ActionType Type { get; }

        /// <summary>The caption shown to the user.</summary>
        public string Caption { get; set; }
    }

    /// <summary>An action that opens a URL made by an MDX expression.</summary>
    public class StandardAction : Action
    {
        /// <summary>A new URL action; add it to Cube.Actions.</summary>
        public StandardAction()
        {
        }

        /// <summary>Url.</summary>
        public override ActionType Type
        {
            get { return ActionType.Url; }
        }

        /// <summary>The expression that makes the URL.</summary>
        public string Expression { get; set; }
    }

    /// <summary>An action that returns the fact rows behind a cell.</summary>
    public class DrillThroughAction : Action
    {
        private readonly BindingCollection _columns = new BindingCollection();

        /// <summary>A new drillthrough action; add it to Cube.Actions.</summary>
        public DrillThroughAction()
        {
        }

        /// <summary>DrillThrough.</summary>
        public override ActionType Type
        {
            get { return ActionType.DrillThrough; }
        }

        /// <summary>The columns returned.</summary>
        public BindingCollection Columns
        {
            get { return _columns; }
        }
    }

    /// <summary>The actions of a cube.</summary>
    public sealed class ActionCollection : NamedComponentCollection<Action>
    {
        internal ActionCollection(Cube owner)
            : base(owner)
        {
        }

        /// <summary>Adds the action.</summary>
        public void Add(Action action)
        {
            AddNamed(action);
        }

        /// <summary>Takes the action out of the cube (cleanUp: nothing else refers to actions here).</summary>
        public void Remove(Action action, bool cleanUp)
        {
            Remove(action);
        }
    }

    /// <summary>A cube attribute used as a drillthrough column.</summary>
    public class CubeAttributeBinding
    {
        /// <summary>An empty binding; set its IDs.</summary>
        public CubeAttributeBinding()
        {
        }

        /// <summary>The cube's ID.</summary>
        public string CubeID { get; set; }

        /// <summary>The cube dimension's ID.</summary>
        public string CubeDimensionID { get; set; }

        /// <summary>The attribute's ID.</summary>
        public string AttributeID { get; set; }

        /// <summary>Which part of the attribute is returned.</summary>
        public AttributeBindingType Type { get; set; }
    }

    /// <summary>The columns of a drillthrough action.</summary>
    public sealed class BindingCollection : ModelCollection<CubeAttributeBinding>
    {
        internal BindingCollection()
            : base(null)
        {
        }

        /// <summary>Adds the column.</summary>
        public void Add(CubeAttributeBinding binding)
        {
            AddItem(binding);
        }
    }
}
