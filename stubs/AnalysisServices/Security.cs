// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: roles, their members, and the roles' permissions on databases, cubes and dimensions.
using System;

namespace Microsoft.AnalysisServices
{
    /// <summary>A role of the server or of a database.</summary>
    public class Role : NamedComponent
    {
        private readonly RoleMemberCollection _members = new RoleMemberCollection();

        internal Role()
        {
        }

        /// <summary>The Windows users and groups in the role.</summary>
        public RoleMemberCollection Members
        {
            get { return _members; }
        }

        /// <summary>Writes the role to the server (a database role: its whole database).</summary>
        public void Update()
        {
            Server server = Parent as Server;
            if (server != null)
            {
                server.SaveRoles();
            }
            else
            {
                SaveDatabase();
            }
        }
    }

    /// <summary>The roles of a server or of a database.</summary>
    public sealed class RoleCollection : NamedComponentCollection<Role>
    {
        internal RoleCollection(object owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new role of that name (and that name as ID when it is free).</summary>
        public Role Add(string name)
        {
            return AddNamed(new Role { Name = name });
        }

        /// <summary>The role of that name; throws when there is none.</summary>
        public Role GetByName(string name)
        {
            Role role = FindByName(name);
            if (role == null)
            {
                throw new ArgumentException("There is no role named '" + name + "'.", "name");
            }
            return role;
        }
    }

    /// <summary>A Windows user or group in a role.</summary>
    public class RoleMember
    {
        /// <summary>The member of that (DOMAIN\user) name.</summary>
        public RoleMember(string name)
        {
            Name = name;
        }

        /// <summary>The member's name.</summary>
        public string Name { get; private set; }
    }

    /// <summary>The members of a role.</summary>
    public sealed class RoleMemberCollection : ModelCollection<RoleMember>
    {
        internal RoleMemberCollection()
            : base(null)
        {
        }

        /// <summary>Adds the member.</summary>
        public void Add(RoleMember member)
        {
            AddItem(member);
        }
    }

    /// <summary>A role's permission on a database.</summary>
    public class DatabasePermission : NamedComponent
    {
        internal DatabasePermission()
        {
        }

        /// <summary>Read access to the database.</summary>
        public ReadAccess Read { get; set; }

        /// <summary>Access to its definition.</summary>
        public ReadDefinitionAccess ReadDefinition { get; set; }

        /// <summary>Whether the role may process the database.</summary>
        public bool Process { get; set; }

        /// <summary>Whether the role administers the database.</summary>
        public bool Administer { get; set; }

        internal string RoleID { get; set; }

        /// <summary>Writes the permission (the stand-in writes its whole database) to the server.</summary>
        public void Update()
        {
            SaveDatabase();
        }
    }

    /// <summary>The permissions on a database.</summary>
    public sealed class DatabasePermissionCollection : NamedComponentCollection<DatabasePermission>
    {
        internal DatabasePermissionCollection(Database owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new permission for the role of that ID.</summary>
        public DatabasePermission Add(string roleId)
        {
            return AddNamed(new DatabasePermission { RoleID = roleId, ID = NewId("DatabasePermission") });
        }
    }

    /// <summary>A role's permission on a cube.</summary>
    public class CubePermission : NamedComponent
    {
        private readonly CubeDimensionPermissionCollection _dimensionPermissions = new CubeDimensionPermissionCollection();

        internal CubePermission()
        {
        }

        /// <summary>Read access to the cube.</summary>
        public ReadAccess Read { get; set; }

        /// <summary>Write access (writeback).</summary>
        public WriteAccess Write { get; set; }

        /// <summary>Access to the source data (drillthrough).</summary>
        public ReadSourceDataAccess ReadSourceData { get; set; }

        /// <summary>Access to the cube's definition (local cubes).</summary>
        public ReadDefinitionAccess ReadDefinition { get; set; }

        /// <summary>Whether the role may process the cube.</summary>
        public bool Process { get; set; }

        /// <summary>The role's permissions on the cube's dimensions.</summary>
        public CubeDimensionPermissionCollection DimensionPermissions
        {
            get { return _dimensionPermissions; }
        }

        internal string RoleID { get; set; }

        /// <summary>Writes the permission (the stand-in writes its whole database) to the server.</summary>
        public void Update()
        {
            SaveDatabase();
        }
    }

    /// <summary>The permissions on a cube.</summary>
    public sealed class CubePermissionCollection : NamedComponentCollection<CubePermission>
    {
        internal CubePermissionCollection(Cube owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new permission for the role of that ID.</summary>
        public CubePermission Add(string roleId)
        {
            return AddNamed(new CubePermission { RoleID = roleId, ID = NewId("CubePermission") });
        }
    }

    /// <summary>A role's permission on one dimension of a cube.</summary>
    public class CubeDimensionPermission
    {
        private readonly IdCollection _attributePermissions = new IdCollection();

        internal CubeDimensionPermission(string cubeDimensionId)
        {
            CubeDimensionID = cubeDimensionId;
        }

        /// <summary>Read access to the dimension.</summary>
        public ReadAccess Read { get; set; }

        /// <summary>The IDs of the attributes the permission covers.</summary>
        public IdCollection AttributePermissions
        {
            get { return _attributePermissions; }
        }

        internal string CubeDimensionID { get; private set; }
    }

    /// <summary>The dimension permissions of a cube permission.</summary>
    public sealed class CubeDimensionPermissionCollection : ModelCollection<CubeDimensionPermission>
    {
        internal CubeDimensionPermissionCollection()
            : base(null)
        {
        }

        /// <summary>Adds a new permission on the dimension of that ID.</summary>
        public CubeDimensionPermission Add(string cubeDimensionId)
        {
            CubeDimensionPermission permission = new CubeDimensionPermission(cubeDimensionId);
            AddItem(permission);
            return permission;
        }
    }
}
