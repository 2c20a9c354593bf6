using Microsoft.SharePoint;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Registered for EmailReceived, but it does not override that method, so mail events go to the
    /// base handler and nothing is sent to the server.
    /// </summary>
    public class EmailEvents: SPEmailEventReceiver
    {
        protected virtual ISPEventService InvokeCreateEventService()
        {
            return new SPEventService();
        }
    }
}
