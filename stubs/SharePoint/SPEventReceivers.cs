// Stand-in for the SharePoint server object model: the receiver base classes, whose methods do
// nothing until a receiver overrides them, and the properties that the host hands to them.
using System;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    public abstract class SPEventReceiverBase
    {
        /// <summary>
        /// Here this is only a flag that nothing reads. In SharePoint, setting it to false stops
        /// changes the receiver itself makes from raising further events.
        /// </summary>
        protected bool EventFiringEnabled { get; set; } = true;
    }

    public abstract class SPEventPropertiesBase
    {
        /// <summary>
        /// In SharePoint these event properties are read-only and filled in by the host, and
        /// ListItem is loaded from the list. Here every property is settable and holds only what
        /// the caller assigns.
        /// </summary>
        public SPEventReceiverType EventType { get; set; }
        public string ReceiverData { get; set; }
    }

    public class SPItemEventProperties : SPEventPropertiesBase
    {
        public string WebUrl { get; set; }
        public string ListTitle { get; set; }
        public int ListItemId { get; set; }
        public SPListItem ListItem { get; set; }
        public string AfterUrl { get; set; }
        public string BeforeUrl { get; set; }
    }

    public class SPItemEventReceiver : SPEventReceiverBase
    {
        public virtual void ItemAdded(SPItemEventProperties properties) { }
        public virtual void ItemUpdated(SPItemEventProperties properties) { }
        public virtual void ItemDeleted(SPItemEventProperties properties) { }
        public virtual void ItemCheckedIn(SPItemEventProperties properties) { }
        public virtual void ItemCheckedOut(SPItemEventProperties properties) { }
        public virtual void ItemUncheckedOut(SPItemEventProperties properties) { }
        public virtual void ItemFileMoved(SPItemEventProperties properties) { }
        public virtual void ItemAttachmentAdded(SPItemEventProperties properties) { }
        public virtual void ItemAttachmentDeleted(SPItemEventProperties properties) { }
    }

    public class SPListEventProperties : SPEventPropertiesBase
    {
        public string WebUrl { get; set; }
        public string ListTitle { get; set; }
        public string FieldName { get; set; }
        public string FieldXml { get; set; }
    }

    public class SPListEventReceiver : SPEventReceiverBase
    {
        public virtual void FieldAdded(SPListEventProperties properties) { }
        public virtual void FieldUpdated(SPListEventProperties properties) { }
        public virtual void FieldDeleted(SPListEventProperties properties) { }
        public virtual void ListAdded(SPListEventProperties properties) { }
        public virtual void ListDeleted(SPListEventProperties properties) { }
    }

    public class SPSecurityEventProperties : SPEventPropertiesBase
    {
        public string WebFullUrl { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public int GroupUserId { get; set; }
        public string GroupUserLoginName { get; set; }
        public int PrincipalId { get; set; }
        public int RoleDefinitionId { get; set; }
        public string RoleDefinitionName { get; set; }
        public ulong RoleDefinitionPermissions { get; set; }
    }

    public class SPSecurityEventReceiver : SPEventReceiverBase
    {
        public virtual void GroupAdded(SPSecurityEventProperties properties) { }
        public virtual void GroupUpdated(SPSecurityEventProperties properties) { }
        public virtual void GroupDeleted(SPSecurityEventProperties properties) { }
        public virtual void GroupUserAdded(SPSecurityEventProperties properties) { }
        public virtual void GroupUserDeleted(SPSecurityEventProperties properties) { }
        public virtual void RoleDefinitionAdded(SPSecurityEventProperties properties) { }
        public virtual void RoleDefinitionUpdated(SPSecurityEventProperties properties) { }
        public virtual void RoleDefinitionDeleted(SPSecurityEventProperties properties) { }
        public virtual void RoleAssignmentAdded(SPSecurityEventProperties properties) { }
        public virtual void RoleAssignmentDeleted(SPSecurityEventProperties properties) { }
    }

    public class SPEmailEventReceiver
    {
        public virtual void EmailReceived(SPList list, SPEmailMessage emailMessage, string receiverData) { }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public class SPEmailMessage
    {
    }
}

namespace Microsoft.SharePoint.Workflow
{
    public class SPWorkflowEventProperties : SPEventPropertiesBase
    {
        public string WebUrl { get; set; }
        public Guid ListId { get; set; }
        public int ItemId { get; set; }
        public Guid AssociationId { get; set; }
        public string AssociationName { get; set; }
        public Guid InstanceId { get; set; }
    }

    public class SPWorkflowEventReceiver : SPEventReceiverBase
    {
        public virtual void WorkflowStarted(SPWorkflowEventProperties properties) { }
        public virtual void WorkflowPostponed(SPWorkflowEventProperties properties) { }
        public virtual void WorkflowCompleted(SPWorkflowEventProperties properties) { }
    }
}
