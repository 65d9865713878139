// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: the base classes of the object model and of its collections.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.AnalysisServices
{
    /// <summary>A part of the object model; knows the object that holds it.</summary>
    public abstract class ModelComponent
    {
        internal ModelComponent()
        {
        }

        /// <summary>The holder: a component, or the server for a database.</summary>
        internal object Parent { get; set; }

        /// <summary>The database this component belongs to, or null.</summary>
        internal Database ParentDatabase
        {
            get
            {
                object holder = this;
                while (holder != null)
                {
                    Database db = holder as Database;
                    if (db != null)
                    {
                        return db;
                    }
                    ModelComponent component = holder as ModelComponent;
                    holder = component == null ? null : component.Parent;
                }
                return null;
            }
        }

        /// <summary>Writes the whole database this component belongs to back to the server.</summary>
        internal void SaveDatabase()
        {
            Database db = ParentDatabase;
            if (db == null)
            {
                throw new InvalidOperationException("'" + this + "' is not part of a database on a server.");
            }
            db.Save();
        }
    }

    /// <summary>A component with an ID and a name.</summary>
    public abstract class NamedComponent : ModelComponent
    {
        internal NamedComponent()
        {
        }

        /// <summary>The identifier, unique among its siblings.</summary>
        public string ID { get; set; }

        /// <summary>The name, unique among its siblings.</summary>
        public string Name { get; set; }

        /// <summary>The name.</summary>
        public override string ToString()
        {
            return Name ?? ID ?? GetType().Name;
        }
    }

    /// <summary>A list of components held by one object.</summary>
    public abstract class ModelCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> _items = new List<T>();
        private readonly object _owner;

        internal ModelCollection(object owner)
        {
            _owner = owner;
        }

        /// <summary>The number of items.</summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>The item at that position.</summary>
        public T this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>Takes the item out of the collection.</summary>
        public void Remove(T item)
        {
            if (_items.Remove(item))
            {
                SetParent(item, null);
            }
        }

        /// <summary>Goes through the items.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void AddItem(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            _items.Add(item);
            SetParent(item, _owner);
        }

        internal void Clear()
        {
            foreach (T item in _items)
            {
                SetParent(item, null);
            }
            _items.Clear();
        }

        private static void SetParent(T item, object parent)
        {
            ModelComponent component = item as ModelComponent;
            if (component != null)
            {
                component.Parent = parent;
            }
        }
    }

    /// <summary>A collection of named components, found by ID or by name (without regard to case).</summary>
    public abstract class NamedComponentCollection<T> : ModelCollection<T> where T : NamedComponent
    {
        internal NamedComponentCollection(object owner)
            : base(owner)
        {
        }

        /// <summary>The item with that ID, or null.</summary>
        public T Find(string id)
        {
            foreach (T item in this)
            {
                if (string.Equals(item.ID, id, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>The item with that name, or null.</summary>
        public T FindByName(string name)
        {
            foreach (T item in this)
            {
                if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>Adds the item; a missing ID or name is taken from the other; both must be new here.</summary>
        internal T AddNamed(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (string.IsNullOrEmpty(item.ID))
            {
                item.ID = NewId(string.IsNullOrEmpty(item.Name) ? typeof(T).Name : item.Name);
            }
            if (string.IsNullOrEmpty(item.Name))
            {
                item.Name = item.ID;
            }
            if (Find(item.ID) != null)
            {
                throw new ArgumentException("The collection already has an item with the ID '" + item.ID + "'.");
            }
            if (FindByName(item.Name) != null)
            {
                throw new ArgumentException("The collection already has an item with the name '" + item.Name + "'.");
            }
            AddItem(item);
            return item;
        }

        /// <summary>The wanted ID when free, else the first free "wanted n".</summary>
        internal string NewId(string wanted)
        {
            string id = wanted;
            for (int n = 1; Find(id) != null; n++)
            {
                id = wanted + " " + n;
            }
            return id;
        }
    }

    /// <summary>A list of IDs of other objects (attributes, measure groups).</summary>
    public sealed class IdCollection : ModelCollection<string>
    {
        internal IdCollection()
            : base(null)
        {
        }

        /// <summary>Adds the ID.</summary>
        public void Add(string id)
        {
            AddItem(id);
        }
    }
}
