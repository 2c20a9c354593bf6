/*
 * Carries one event's details to the event service as a data contract. Every member is a
 * DataMember string that defaults to an empty string, so members a handler never assigns serialize
 * as empty rather than null. Each handler fills only the members its event has, for example field
 * name and XML for list events.
 */
using System.Runtime.Serialization;

namespace AutoMate.Triggers.SPEventListener
{
    [DataContract]
    public class EventProperties
    {
        [DataMember]
        public string SiteURL { get; set; } = string.Empty;

        [DataMember]
        public string ListTitle { get; set; } = string.Empty;

        [DataMember]
        public string EventName { get; set; } = string.Empty;

        [DataMember]
        public string ItemID { get; set; } = string.Empty;

        [DataMember]
        public string ItemTitle { get; set; } = string.Empty;

        /// <summary>
        /// Holds the receiver definition's data in every handler shown.
        /// </summary>
        [DataMember]
        public string EventData { get; set; } = string.Empty;

        /// <summary>
        /// The last '/' segment of the item's after URL, or of its before URL when the after URL is
        /// blank.
        /// </summary>
        [DataMember]
        public string File { get; set; } = string.Empty;

        [DataMember]
        public string AfterURL { get; set; } = string.Empty;

        [DataMember]
        public string BeforeURL { get; set; } = string.Empty;

        [DataMember]
        public string WorkflowId { get; set; } = string.Empty;

        [DataMember]
        public string WorkflowName { get; set; } = string.Empty;

        [DataMember]
        public string WorkflowInstanceId { get; set; } = string.Empty;

        [DataMember]
        public string FieldName { get; set; } = string.Empty;

        [DataMember]
        public string FieldXml { get; set; } = string.Empty;


        [DataMember]
        public string GroupId { get; set; } = string.Empty;
        
        [DataMember]
        public string GroupName { get; set; } = string.Empty;
        
        [DataMember]
        public string UserId { get; set; } = string.Empty;
        
        [DataMember]
        public string UserName { get; set; } = string.Empty;
        
        [DataMember]
        public string RoleDefinitionId { get; set; } = string.Empty;
        
        [DataMember]
        public string RoleDefinitionName { get; set; } = string.Empty;
        
        /// <summary>
        /// Set by SecurityEvents only for a nonzero permission value, using the enum's string form.
        /// </summary>
        [DataMember]
        public string RoleDefinitionPermissions { get; set; } = string.Empty;
    }
}
