using System.Collections.Generic;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Simple interface to event listener
    /// </summary>
    public interface IEventListenerClient
    {
        /// <summary>
        /// Creates the event listner
        /// </summary>
        /// <param name="name">Name of the Event Listener</param>
        /// <param name="siteUrl">Site URL where the object will be created</param>
        /// <param name="scope">Scope where the object will be created</param>
        /// <param name="listTitle">List title where the object will be created</param>
        /// <param name="eventNames">List of event names</param>
        /// <param name="data">Data for the object to be filled</param>
        void CreateEventListener(string name, string siteUrl, EventListenerClient.ScopeType scope, string listTitle, List<string> eventNames, string data);

        /// <summary>
        /// Get the list of URLs that listen to the event names provided
        /// </summary>
        /// <param name="name">Name of the Event Listener</param>
        /// <param name="siteUrl">URL of the current site</param>
        /// <param name="scope">Scope where the object will be created</param>
        /// <param name="listTitle">List title where the object will be created</param>
        /// <returns>List of Event receivers</returns>
        List<EventReceiver> GetEventListeners(string name, string siteUrl, EventListenerClient.ScopeType scope, string listTitle = null);

        /// <summary>
        /// Deletes Event Listeners.
        /// </summary>
        /// <param name="name">Name of the Event Listener</param>
        /// <param name="siteUrl">URL of the current site</param>
        /// <param name="scope">Scope where the object will be created</param>
        /// <param name="listTitle">List title where the object will be created</param>
        /// <param name="eventNames">List of event names</param>
        void DeleteEventListeners(string name, string siteUrl, EventListenerClient.ScopeType scope, string listTitle, params string[] eventNames);
    }
}
