/*
 * Forwards item events on a list, such as add, update, delete, check-in, file move and attachment
 * changes, to the event service. Every override calls HandleEvent, which turns off event firing
 * and calls Send. Send builds an EventProperties from the item and its URLs. Any exception is
 * logged instead of escaping.
 */
using System;
using System.IO;
using Microsoft.SharePoint;

namespace AutoMate.Triggers.SPEventListener
{
    public class ItemEvents : SPItemEventReceiver
    {
        public override void ItemAdded(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemDeleted(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemUpdated(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemFileMoved(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemCheckedIn(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemCheckedOut(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemUncheckedOut(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemAttachmentAdded(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void ItemAttachmentDeleted(SPItemEventProperties properties)
        {
            HandleEvent(properties);
        }

        private void HandleEvent(SPItemEventProperties properties)
        {
            try
            {
                // Turning firing off keeps changes made on this thread during handling from
                // raising further events. The finally block turns it back on even when Send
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

        private string GetFileName(string fullPath)
        {
            // LastIndexOf gives -1 when no '/' exists, so +1 yields 0 and the whole string is
            // returned. "Shared Documents/a/b.docx" gives "b.docx".
            return fullPath.Substring(fullPath.LastIndexOf(Path.AltDirectorySeparatorChar) + 1);
        }

        private void Send(SPItemEventProperties properties)
        {
            var title = string.Empty;
            // Any exception reading the item or its Title field leaves title empty, as do a null
            // ListItem and a null field value.
            try
            {
                if (properties.ListItem != null)
                {
                    title = properties.ListItem["Title"]?.ToString() ?? "";
                }
            }
            catch
            {
            }

            var fileName = string.Empty;
            
            // AfterUrl is preferred over BeforeUrl, and File stays empty when both are blank.
            if (!string.IsNullOrWhiteSpace(properties.AfterUrl))
            {
                fileName = GetFileName(properties.AfterUrl);
            }
            else if (!string.IsNullOrWhiteSpace(properties.BeforeUrl))
            {
                fileName = GetFileName(properties.BeforeUrl);
            }

            // ItemID is the numeric item id as text. EventName is the receiver type's enum name,
            // such as ItemUpdated.
            var eventProperties = new EventProperties
            {
                SiteURL = properties.WebUrl,
                ListTitle = properties.ListTitle,
                EventName = properties.EventType.ToString(),
                ItemID = properties.ListItemId.ToString(),
                ItemTitle = title,
                EventData = properties.ReceiverData,
                File = fileName,
                AfterURL = properties.AfterUrl,
                BeforeURL = properties.BeforeUrl
            };

            // A fresh service is created per event, opened with the receiver data, sent once and
            // disposed.
            using (var service = InvokeCreateEventService())
            {
                service.Open(properties.ReceiverData);
                service.Send(eventProperties);
            }
        }

        /// <summary>
        /// A derived class can override this to supply a different ISPEventService.
        /// </summary>
        protected virtual ISPEventService InvokeCreateEventService()
        {
            return new SPEventService();
        }
    }
}
