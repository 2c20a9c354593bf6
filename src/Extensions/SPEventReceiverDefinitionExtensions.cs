using System;
using System.Linq;
using Microsoft.SharePoint;

namespace AutoMate.Triggers.SPEventListener.Extensions
{
    /// <summary>
    /// Extension methods for the <see cref="SPEventReceiverDefinitionCollection"/> class.
    /// </summary>
    public static class SPEventReceiverDefinitionExtensions
    {
        /// <summary>
        /// Deletes event listeners from a collection.
        /// </summary>
        /// <param name="source">Source collection.</param>
        /// <param name="name">Name of the event listener to delete.</param>
        /// <param name="eventNames">Optional event name to check on.</param>
        public static void DeleteListeners(this SPEventReceiverDefinitionCollection source, string name,
            params string[] eventNames)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            // With no event names, every receiver whose name matches exactly is selected;
            // otherwise its type must also match one of the names, ignoring case.
            var listeners = source
                .OfType<SPEventReceiverDefinition>()
                .Where(definition => eventNames.Any() ? string.Equals(name, definition.Name) && eventNames.Any(eventName => string.Equals(eventName, definition.Type.ToString(), StringComparison.InvariantCultureIgnoreCase)) : string.Equals(name, definition.Name))
                .ToList();
            // The matches are copied to a list first because deleting while enumerating the
            // collection would change it mid-loop.
            listeners.ForEach(x => x.Delete());
        }
    }
}
