// Stand-in for the SharePoint server object model: receiver definitions, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Here the members take the values 0, 1, 2 in order, and only the after-events exist. In
    /// SharePoint each member has its own fixed value (ItemAdded is 10001), and there are also -ing
    /// events such as ItemAdding.
    /// </summary>
    public enum SPEventReceiverType
    {
        ItemAdded,
        ItemUpdated,
        ItemDeleted,
        ItemCheckedIn,
        ItemCheckedOut,
        ItemUncheckedOut,
        ItemFileMoved,
        ItemAttachmentAdded,
        ItemAttachmentDeleted,
        FieldAdded,
        FieldUpdated,
        FieldDeleted,
        EmailReceived,
        WorkflowStarted,
        WorkflowPostponed,
        WorkflowCompleted,
        ListAdded,
        ListDeleted,
        GroupAdded,
        GroupUpdated,
        GroupDeleted,
        GroupUserAdded,
        GroupUserDeleted,
        RoleDefinitionAdded,
        RoleDefinitionUpdated,
        RoleDefinitionDeleted,
        RoleAssignmentAdded,
        RoleAssignmentDeleted,
    }

    /// <summary>
    /// SharePoint's enum also has Default (0), with Synchronous 1 and Asynchronous 2.
    /// </summary>
    public enum SPEventReceiverSynchronization
    {
        Synchronous,
        Asynchronous,
    }

    public class SPEventReceiverDefinitionCollection : IEnumerable
    {
        private readonly List<SPEventReceiverDefinition> _definitions = new List<SPEventReceiverDefinition>();

        /// <summary>
        /// The new definition is stored only when its Update runs.
        /// </summary>
        public SPEventReceiverDefinition Add()
        {
            return new SPEventReceiverDefinition(this);
        }

        internal void Store(SPEventReceiverDefinition definition)
        {
            if (!_definitions.Contains(definition))
            {
                _definitions.Add(definition);
            }
        }

        internal void Remove(SPEventReceiverDefinition definition)
        {
            _definitions.Remove(definition);
        }

        public IEnumerator GetEnumerator()
        {
            return _definitions.GetEnumerator();
        }
    }

    public class SPEventReceiverDefinition
    {
        private readonly SPEventReceiverDefinitionCollection _collection;

        internal SPEventReceiverDefinition(SPEventReceiverDefinitionCollection collection)
        {
            _collection = collection;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Assembly { get; set; }
        public string Class { get; set; }
        public SPEventReceiverType Type { get; set; }
        public int SequenceNumber { get; set; }
        public SPEventReceiverSynchronization Synchronization { get; set; }
        public string Data { get; set; }

        /// <summary>
        /// Stores the definition; one with no class is refused, as the host can call nothing for it.
        /// </summary>
        public void Update()
        {
            if (string.IsNullOrEmpty(Class))
            {
                throw new ArgumentException("The event receiver definition has no class.");
            }
            _collection.Store(this);
        }

        public void Delete()
        {
            _collection.Remove(this);
        }
    }
}
