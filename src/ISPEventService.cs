using System;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Interface for the <see cref="SPEventService"/> class.
    /// </summary>
    public interface ISPEventService : IDisposable
    {
        /// <summary>
        /// Gets the address of the server to which the event was sent.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Sends an event to a service instance.
        /// </summary>
        /// <param name="properties">The properties to send to the service.</param>
        void Send(EventProperties properties);

        /// <summary>
        /// Connects to the service instance on the given port and channel name.
        /// </summary>
        /// <param name="port">Port number to use for communication.</param>
        /// <param name="name">Name of the channel of communication.</param>
        void Open(int port, string name);

        /// <summary>
        /// Connects to the service instance specified in a
        /// <paramref name="receiverData"/>.
        /// </summary>
        /// <param name="receiverData">The data sent by SPEventListener on create: the address
        /// to connect to.</param>
        void Open(string receiverData);
    }
}
