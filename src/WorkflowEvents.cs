using System;
using System.Diagnostics;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Implements logic to handle Workflow events
    /// </summary>
    public class WorkflowEvents : SPWorkflowEventReceiver
    {
        /// <summary>
        /// Handles the <see cref="SPWorkflowEventReceiver.WorkflowStarted"/> event.
        /// </summary>
        /// <param name="properties">Properties.</param>
        public override void WorkflowStarted(SPWorkflowEventProperties properties)
        {
            HandleEvent(properties);
        }

        /// <summary>
        /// Handles the <see cref="SPWorkflowEventReceiver.WorkflowPostponed"/> event.
        /// </summary>
        /// <param name="properties">Properties.</param>
        public override void WorkflowPostponed(SPWorkflowEventProperties properties)
        {
            HandleEvent(properties);
        }

        /// <summary>
        /// Handles the <see cref="SPWorkflowEventReceiver.WorkflowCompleted"/> event.
        /// </summary>
        /// <param name="properties">Properties.</param>
        public override void WorkflowCompleted(SPWorkflowEventProperties properties)
        {
            HandleEvent(properties);
        }

        private void HandleEvent(SPWorkflowEventProperties properties)
        {
            try
            {
                // Turned off so changes made while handling the event do not fire further
                // receivers and loop back here.
                EventFiringEnabled = false;
                Send(properties);
            }
            catch (Exception ex)
            {
                // Logged, not rethrown, so a failed notification never breaks the workflow
                // operation that raised the event.
                EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
            }
            finally
            {
                // Restored in finally so event firing is re-enabled on every path, including
                // failures.
                EventFiringEnabled = true;
            }
        }

        private void Send(SPWorkflowEventProperties properties)
        {
            // Falls back to the list id text when the list cannot be opened, so an event is still
            // sent.
            string listTitle = properties.ListId.ToString();  // Mainly for when in a test environment and work flow not being called with list
            try
            {
                // Any failure in the title lookup is swallowed on purpose; only the fallback id is
                // used then.
                using (var site = new SPSite(properties.WebUrl))
                {
                    using (var web = site.OpenWeb())
                    {
                        var list = web.Lists[properties.ListId];
                        listTitle = list.Title;
                    }
                }
            }
            catch
            {
            }

            // A fresh service per event; the using block closes its channel after the single send.
            using (var eventService = InvokeCreateEventService())
            {
                var eventProperties = new EventProperties
                {
                    SiteURL = properties.WebUrl,   // Site path
                    ListTitle = listTitle,
                    EventName = properties.EventType.ToString(),
                    ItemID = properties.ItemId.ToString(),
                    EventData = properties.ReceiverData,
                    WorkflowId = properties.AssociationId.ToString(),
                    WorkflowName = properties.AssociationName,
                    WorkflowInstanceId = properties.InstanceId.ToString(),
                };
                // Receiver data holds the "port;name" text written when the receiver was created,
                // so it decides where the event goes.
                eventService.Open(properties.ReceiverData);
                eventService.Send(eventProperties);
            }

        }

        /// <summary>
        /// <para>Used to create the event service.</para>
        /// <para>Allows for unit test to create an alternate instance.</para>
        /// </summary>
        protected virtual ISPEventService InvokeCreateEventService()
        {
            return new SPEventService();
        }
    }
}
