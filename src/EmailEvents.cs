/*
 * Forwards mail that arrives at a list to the event service. EmailReceived builds an
 * EventProperties from the list's web URL, the list title and the receiver data, opens a service
 * with that data and sends it. Any exception is written to the Windows event log rather than
 * escaping the receiver.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Handles mail received by a list; the event is sent with the list's site and title.
    /// </summary>
    public class EmailEvents: SPEmailEventReceiver
    {
        public override void EmailReceived(SPList list, SPEmailMessage emailMessage, string receiverData)
        {
            try
            {
                Send(list, receiverData);
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
            }
        }

        private void Send(SPList list, string receiverData)
        {
            using (var service = InvokeCreateEventService())
            {
                var eventProperties = new EventProperties
                {
                    SiteURL = list.ParentWeb.Url,
                    ListTitle = list.Title,
                    EventName = "EmailReceived",
                    EventData = receiverData,
                };

                // Open runs before Send, and the using block disposes the service after both.
                service.Open(receiverData);
                service.Send(eventProperties);
            }
        }

        protected virtual ISPEventService InvokeCreateEventService()
        {
            return new SPEventService();
        }
    }
}
