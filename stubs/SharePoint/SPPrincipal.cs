// Stand-in for the SharePoint server object model: role definitions, groups and users, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPRoleDefinition
    {
        public int ID { get; internal set; }
        public string Name { get; internal set; }
    }

    public class SPRoleDefinitionCollection
    {
        private readonly List<SPRoleDefinition> _roles = new List<SPRoleDefinition>();

        /// <summary>
        /// SharePoint's Add takes an SPRoleDefinition and returns nothing. Here a name is enough,
        /// and the roles are numbered 1, 2, 3.
        /// </summary>
        public SPRoleDefinition Add(string name)
        {
            var role = new SPRoleDefinition { ID = _roles.Count + 1, Name = name };
            _roles.Add(role);
            return role;
        }

        /// <summary>
        /// Throws for an id that no role definition has.
        /// </summary>
        public SPRoleDefinition GetById(int id)
        {
            return _roles.FirstOrDefault(role => role.ID == id) ?? throw new ArgumentException($"Role definition {id} does not exist.");
        }
    }

    public abstract class SPPrincipal
    {
        public int ID { get; internal set; }
        public string Name { get; internal set; }
    }

    public class SPGroup : SPPrincipal
    {
    }

    public class SPUser : SPPrincipal
    {
    }

    public abstract class SPPrincipalCollection<T> where T : SPPrincipal, new()
    {
        private readonly SPWeb _web;
        private readonly List<T> _principals = new List<T>();

        internal SPPrincipalCollection(SPWeb web)
        {
            _web = web;
        }

        /// <summary>
        /// SharePoint's group and user Add take more arguments and return nothing. Here a name
        /// makes the entry, and its id comes from the web's shared counter.
        /// </summary>
        public T Add(string name)
        {
            var principal = new T { ID = _web.NextPrincipalId(), Name = name };
            _principals.Add(principal);
            return principal;
        }

        /// <summary>
        /// Throws for an id that this collection does not hold.
        /// </summary>
        public T GetByID(int id)
        {
            return _principals.FirstOrDefault(principal => principal.ID == id) ?? throw new ArgumentException($"{typeof(T).Name} {id} cannot be found.");
        }
    }

    public class SPGroupCollection : SPPrincipalCollection<SPGroup>
    {
        internal SPGroupCollection(SPWeb web) : base(web)
        {
        }
    }

    public class SPUserCollection : SPPrincipalCollection<SPUser>
    {
        internal SPUserCollection(SPWeb web) : base(web)
        {
        }
    }
}
