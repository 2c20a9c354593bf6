/*
 * Registers, lists and removes SharePoint event receiver definitions that route site events to
 * this assembly's handler classes. CreateEventListener maps each event name to a handler class and
 * receiver type, then saves one asynchronous definition per name. It stores the caller's data as
 * receiver data, which the handlers later pass to the event service. GetEventListeners reads
 * definitions back into EventReceiver objects, and DeleteEventListeners removes them by name. Each
 * method opens the site inside RunWithElevatedPrivileges and disposes the site and web before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Reflection;
using AutoMate.Triggers.SPEventListener.Extensions;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Flattened copy of one receiver definition, as returned by GetEventListeners. List stays null
    /// for web-scoped entries because only the list branches set it.
    /// </summary>
    public class EventReceiver
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Assembly { get; set; }
        public string Class { get; set; }
        /// <summary>
        /// Holds the receiver type's enum name, such as ItemAdded.
        /// </summary>
        public string Event { get; set; }
        /// <summary>
        /// The definition's stored receiver data, the same string passed as data to
        /// CreateEventListener for definitions it made.
        /// </summary>
        public string Data { get; set; }
        public string SiteUrl { get; set; }
        public string List { get; set; }
        /// <summary>
        /// Records which collection the definition came from: List for list receivers, Web for web
        /// receivers.
        /// </summary>
        public EventListenerClient.ScopeType Scope { get; set; }
    }

    public class EventListenerClient : IEventListenerClient
    {
        /// <summary>
        /// Event log source used by every handler in this assembly when it logs a caught exception.
        /// The field is static and writable, so a change affects all of them.
        /// </summary>
        public static string EventSource = "Automate 2022 SharePoint Trigger";

        /// <summary>
        /// Flag values 1 and 2 combine to 3 for both scopes. GetEventListeners tests bits with
        /// HasFlag. CreateEventListener treats any value other than exactly List as web scope.
        /// DeleteEventListeners acts only on exactly Web or exactly List.
        /// </summary>
        [Flags]
        public enum ScopeType
        {
            Web = 1,
            List = 2,
        }

        /// <summary>
        /// Adds one receiver definition per entry in eventNames, so a duplicate name registers
        /// twice and an empty list adds nothing.
        /// </summary>
        public void CreateEventListener(string name, string siteUrl, ScopeType scope, string listTitle, List<string> eventNames, string data)
        {
            // IsNullOrWhiteSpace rejects null, empty and blank titles such as "  " before any
            // SharePoint call, raising ArgumentNullException for listTitle. A Web scope ignores
            // listTitle.
            if (scope == ScopeType.List && string.IsNullOrWhiteSpace(listTitle))
            {
                throw new ArgumentNullException("listTitle");
            }

            // The SPSite is constructed inside the elevated delegate so it carries the elevated
            // identity. Objects created outside the delegate would keep the caller's identity.
            SPSecurity.RunWithElevatedPrivileges(new SPSecurity.CodeToRunElevated(() =>
            {
                using (var site = new SPSite(siteUrl))
                {
                    // OpenWeb() with no argument opens the web addressed by siteUrl, so a subsite
                    // URL targets that subsite.
                    using (var web = site.OpenWeb())
                    {
                        // Only an exact List scope picks a list. For scope 3 (Web | List) the
                        // comparison is false, list is null, and receivers attach to the web
                        // itself.
                        var list = scope == ScopeType.List ? web.Lists[listTitle] : null;

                        var eventReceivers = list != null ? list.EventReceivers : web.EventReceivers;
                        foreach (var eventName in eventNames)
                        {
                            // Add() creates a new definition in the collection. Nothing is
                            // persisted until Update() at the end of the loop body.
                            var definition = eventReceivers.Add();
                            // The assembly's full name lets SharePoint load the handler classes
                            // named below from this same assembly when the event fires.
                            definition.Assembly = Assembly.GetExecutingAssembly().FullName;
                            definition.Name = name;
                            // Names are matched with ordinal, case-sensitive Equals, so
                            // "itemadded" matches no branch. Item events route to ItemEvents.
                            if (eventName.Equals("ItemAdded"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemAdded;
                            }
                            else if (eventName.Equals("ItemUpdated"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemUpdated;
                            }
                            else if (eventName.Equals("ItemDeleted"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemDeleted;
                            }
                            else if (eventName.Equals("ItemCheckedIn"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemCheckedIn;
                            }
                            else if (eventName.Equals("ItemCheckedOut"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemCheckedOut;
                            }
                            else if (eventName.Equals("ItemUncheckedOut"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemUncheckedOut;
                            }
                            else if (eventName.Equals("ItemFileMoved"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemFileMoved;
                            }
                            else if (eventName.Equals("ItemAttachmentAdded"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemAttachmentAdded;
                            }
                            else if (eventName.Equals("ItemAttachmentDeleted"))
                            {
                                definition.Class = typeof(ItemEvents).FullName;
                                definition.Type = SPEventReceiverType.ItemAttachmentDeleted;
                            }

                            else if (eventName.Equals("FieldAdded"))
                            {
                                // Field events, together with ListAdded and ListDeleted, route to
                                // ListEvents.
                                definition.Class = typeof(ListEvents).FullName;
                                definition.Type = SPEventReceiverType.FieldAdded;
                            }
                            else if (eventName.Equals("FieldUpdated"))
                            {
                                definition.Class = typeof(ListEvents).FullName;
                                definition.Type = SPEventReceiverType.FieldUpdated;
                            }
                            else if (eventName.Equals("FieldDeleted"))
                            {
                                definition.Class = typeof(ListEvents).FullName;
                                definition.Type = SPEventReceiverType.FieldDeleted;
                            }

                            else if (eventName.Equals("EmailReceived"))
                            {
                                // Mail events route to EmailEvents.
                                definition.Class = typeof(EmailEvents).FullName;
                                definition.Type = SPEventReceiverType.EmailReceived;
                            }

                            else if (eventName.Equals("WorkflowStarted"))
                            {
                                // Workflow events route to WorkflowEvents.
                                definition.Class = typeof(WorkflowEvents).FullName;
                                definition.Type = SPEventReceiverType.WorkflowStarted;
                            }
                            else if (eventName.Equals("WorkflowPostponed"))
                            {
                                definition.Class = typeof(WorkflowEvents).FullName;
                                definition.Type = SPEventReceiverType.WorkflowPostponed;
                            }
                            else if (eventName.Equals("WorkflowCompleted"))
                            {
                                definition.Class = typeof(WorkflowEvents).FullName;
                                definition.Type = SPEventReceiverType.WorkflowCompleted;
                            }
                            else if (eventName.Equals("ListAdded"))
                            {
                                definition.Class = typeof(ListEvents).FullName;
                                definition.Type = SPEventReceiverType.ListAdded;
                            }
                            else if (eventName.Equals("ListDeleted"))
                            {
                                definition.Class = typeof(ListEvents).FullName;
                                definition.Type = SPEventReceiverType.ListDeleted;
                            }

                             else if (eventName.Equals("GroupAdded"))
                            {
                                // Group, group-user, role definition and role assignment events
                                // route to SecurityEvents.
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.GroupAdded;
                            }
                            else if (eventName.Equals("GroupUpdated"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.GroupUpdated;
                            }
                            else if (eventName.Equals("GroupDeleted"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.GroupDeleted;
                            }
                            else if (eventName.Equals("GroupUserAdded"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.GroupUserAdded;
                            }
                            else if (eventName.Equals("GroupUserDeleted"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.GroupUserDeleted;
                            }
                            else if (eventName.Equals("RoleDefinitionAdded"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.RoleDefinitionAdded;
                            }
                            else if (eventName.Equals("RoleDefinitionUpdated"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.RoleDefinitionUpdated;
                            }
                            else if (eventName.Equals("RoleDefinitionDeleted"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.RoleDefinitionDeleted;
                            }
                            else if (eventName.Equals("RoleAssignmentAdded"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.RoleAssignmentAdded;
                            }
                            else if (eventName.Equals("RoleAssignmentDeleted"))
                            {
                                definition.Class = typeof(SecurityEvents).FullName;
                                definition.Type = SPEventReceiverType.RoleAssignmentDeleted;

                            }
                            // Every definition gets the same sequence number and runs
                            // asynchronously, after the triggering change completes.
                            definition.SequenceNumber = 1000;
                            definition.Synchronization = SPEventReceiverSynchronization.Asynchronous;
                                // Data becomes ReceiverData on the event properties. Each handler
                                // passes it to service.Open and copies it into EventData.
                                definition.Data = data;
                                // Update() saves this definition and runs once per event name.
                                definition.Update();
                        }

                    }
                }
            }));
        }

        /// <summary>
        /// Collects definitions from the chosen scopes. A null or empty name matches all
        /// definitions; any other name needs an exact, case-sensitive match. Definitions from any
        /// assembly are returned, not only those registered by CreateEventListener.
        /// </summary>
        public List<EventReceiver> GetEventListeners(string name, string siteUrl, ScopeType scope, string listTitle = null)
        {
            // Filled inside the elevated delegate through the closure and returned after it
            // finishes. List results come before web results.
            var receivers = new List<EventReceiver>();

            SPSecurity.RunWithElevatedPrivileges(new SPSecurity.CodeToRunElevated(() =>
            {
                using (var site = new SPSite(siteUrl))
                {
                    using (var web = site.OpenWeb())
                    {
                        // HasFlag lets Web | List return both list-level and web-level receivers
                        // in one call.
                        if (scope.HasFlag(ScopeType.List))
                        {
                            // With no list title, every list in the web is scanned.
                            if (string.IsNullOrEmpty(listTitle))
                            {
                                foreach (SPList list in web.Lists)
                                {
                                    // AddRange enumerates the query immediately, while the site
                                    // and web are still open inside the using blocks.
                                    receivers.AddRange(list.EventReceivers
                                        .Cast<SPEventReceiverDefinition>()
                                        .Where(definition => String.IsNullOrEmpty(name) || String.Equals(name, definition.Name))
                                        .Select(definition =>
                                        new EventReceiver()
                                        {
                                            Assembly = definition.Assembly,
                                            Class = definition.Class,
                                            Data = definition.Data,
                                            Id = definition.Id,
                                            Name = definition.Name,
                                            Scope = ScopeType.List,
                                            SiteUrl = siteUrl,
                                            Event = definition.Type.ToString(),
                                            List = list.Title
                                        })
                                        );
                                }
                            }
                            else
                            {
                                // TryGetList returns null when no list has the title, so a
                                // missing list adds nothing.
                                SPList list = web.Lists.TryGetList(listTitle);
                                if (list != null)
                                {
                                    receivers.AddRange(list.EventReceivers
                                       .Cast<SPEventReceiverDefinition>()
                                        .Where(definition => String.IsNullOrEmpty(name) || String.Equals(name, definition.Name))
                                       .Select(definition =>
                                       new EventReceiver()
                                       {
                                           Assembly = definition.Assembly,
                                           Class = definition.Class,
                                           Data = definition.Data,
                                           Id = definition.Id,
                                           Name = definition.Name,
                                           Scope = ScopeType.List,
                                           SiteUrl = siteUrl,
                                           Event = definition.Type.ToString(),
                                           List = list.Title
                                       })
                                       );
                                }
                            }
                        }

                        // Web receivers are appended after any list receivers, each tagged
                        // ScopeType.Web.
                        if (scope.HasFlag(ScopeType.Web))
                        {
                            receivers.AddRange(web.EventReceivers.Cast<SPEventReceiverDefinition>()
                                .Where(definition => String.IsNullOrEmpty(name) || String.Equals(name, definition.Name))
                                .Select(definition =>
                                new EventReceiver()
                                {
                                    Assembly = definition.Assembly,
                                    Class = definition.Class,
                                    Data = definition.Data,
                                    Id = definition.Id,
                                    Name = definition.Name,
                                    Scope = ScopeType.Web,
                                    SiteUrl = siteUrl,
                                    Event = definition.Type.ToString(),
                                }));
                        }
                    }
                }
            }));

            // An empty list comes back when nothing matches or the scopes hold no receivers.
            return receivers;
        }

        /// <summary>
        /// Removes matching definitions from exactly one scope. A combined Web | List value matches
        /// neither branch and deletes nothing.
        /// </summary>
        public void DeleteEventListeners(string name, string siteUrl, ScopeType scope, string listTitle, params string[] eventNames)
        {
            SPSecurity.RunWithElevatedPrivileges(new SPSecurity.CodeToRunElevated(() =>
            {
                using (var site = new SPSite(siteUrl))
                {
                    using (var web = site.OpenWeb())
                    {
                        if (scope == ScopeType.Web)
                        {
                            // The web's Update() follows the removal while the web is still open.
                            web.EventReceivers.DeleteListeners(name, eventNames);
                            web.Update();
                        }
                        else if (scope == ScopeType.List)
                        {
                            var list = web.Lists.TryGetList(listTitle);

                            if (list == null)
                            {
                                // A title that resolves to no list returns from the delegate only,
                                // so the method completes without error or change.
                                return;
                            }

                            // The list's Update() follows the removal while the web is still open.
                            list.EventReceivers.DeleteListeners(name, eventNames);
                            list.Update();
                        }
                    }
                }
            }));
        }
    }
}
