/*
 * Forwards field add, update and delete events, and list add and delete events, to the event
 * service. Each override goes through HandleEvent, which disables event firing around Send and
 * logs any exception. Send copies the web URL, list title, event type, receiver data, field name
 * and field XML into an EventProperties.
 */
using System;
using Microsoft.SharePoint;

namespace AutoMate.Triggers.SPEventListener
{
    public class ListEvents : SPListEventReceiver
    {
        public override void FieldAdded(SPListEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void FieldUpdated(SPListEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void FieldDeleted(SPListEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ListAdded(SPListEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ListDeleted(SPListEventProperties properties)
        {
            HandleEvent(properties);
        }

        private void HandleEvent(SPListEventProperties properties)
        {
            try
            {
                // Firing is turned off during the send and restored in finally, even when Send
                // throws.
                EventFiringEnabled = false;
                Send(properties);
            }
            catch(Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
            }
            finally
            {
                EventFiringEnabled = true;
            }
        }

        private void Send(SPListEventProperties properties)
        {
            using (var service = InvokeCreateEventService())
            {
                var eventProperties = new EventProperties
                {
                    SiteURL = properties.WebUrl,
                    ListTitle = properties.ListTitle,
                    EventName = properties.EventType.ToString(),
                    EventData = properties.ReceiverData,
                    FieldName = properties.FieldName,
                    FieldXml = properties.FieldXml,
                };

                // The service is opened with the receiver data before sending, then disposed by
                // the using block.
                service.Open(properties.ReceiverData);
                service.Send(eventProperties);
            }
        }

        /// <summary>
        /// Overridable factory for the service used by Send.
        /// </summary>
        protected virtual ISPEventService InvokeCreateEventService()
        {
            return new SPEventService();
        }
    }
}
