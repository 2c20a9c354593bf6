using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Represents a service that can send SharePoint event notifications via a
    /// binding channel.
    /// </summary>
    /// <remarks>
    /// Typical use is for a client to open a channel with <see cref="Open(int,
    /// string)"/>, passing a server address. The event service can then
    /// <see cref="Send(EventProperties)"/> to that server. If the address uses
    /// the <see cref="NetTcpBinding"/> scheme (<c>net.tcp://</c>), then
    /// <see cref="Dispose()"/> will close the channel.
    /// <para/>
    /// This class exists to solve a particular architecture challenge with
    /// SharePoint 2010 trigger/actions and how SharePoint handles WCF Contracts.
    /// This class uses an IEventService interface and the .NET
    /// ChannelFactory to create a channel based on whatever IEventService is
    /// available in the current AppDomain. In a normal environment (such as a
    /// custom application) that will be an the interface submitted to the
    /// ChannelFactory. However in SharePoint 2010, the interface is
    /// IWorkflowEventService: the ChannelFactory, seeing
    /// IWorkflowEventService, will return a channel that is a closed circuit to
    /// the SharePoint server. Calling that channel's OneWayEvent method calls
    /// the SharePoint server, rather than communicating with SPEventListener.
    /// </remarks>
    public class SPEventService : ISPEventService
    {
        /// <summary>
        /// Separates port and name in receiver data, so the name itself can never contain ';' or it
        /// will fail to parse.
        /// </summary>
        private const char DELIMITER = ';';
        protected IEventService EventService;
        private bool _isDisposed;

        /// <summary>
        /// Gets the address of the server to which events and send via
        /// <see cref="Send(EventProperties)"/>.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Finalizer runs Dispose, so Dispose must not throw; its catch-all logging provides that.
        /// </summary>
        ~SPEventService()
        {
            Dispose();
        }

        /// <summary>
        /// Creates (if not exists) bindings based on the protocol to communicate
        /// events across application domains on the specified port(s).
        /// </summary>
        /// <param name="port">Port number to use for communication.</param>
        /// <param name="name">Name of the channel of communication.</param>
        /// <exception cref="InvalidOperationException"><see cref="EventService" /> already opened.</exception>
        public void Open(int port, string name)
        {
            // Checked before any state changes so a disposed instance is never given a new
            // Address.
            ThrowIfDisposed();
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (EventService != null)
                throw new InvalidOperationException("Channel already open");
            Address = CreateAddress(port, name);

            // Security is off and the host must match exactly, which suits only the fixed
            // localhost address from CreateAddress.
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                HostNameComparisonMode = HostNameComparisonMode.Exact,
            };
            var address = new EndpointAddress(Address);
            // Goes through the virtual factory so a derived class can substitute or inspect the
            // channel.
            EventService = InvokeCreateChannel(binding, address);
        }

        /// <summary>
        /// Connects to the service instance specified in a
        /// <paramref name="receiverData"/>.
        /// </summary>
        /// <param name="receiverData">The data sent by SPEventListener on create: the address
        /// to connect to.</param>
        public void Open(string receiverData)
        {
            ThrowIfDisposed();
            // Throws ArgumentNullException or FormatException before any connection is attempted.
            var (port, name) = ParseReceiverData(receiverData);
            Open(port, name);
        }

        /// <summary>
        /// Sends an event to a service instance previously established via
        /// <see cref="Open(string)"/> or <see cref="Open(int, string)"/>.
        /// </summary>
        /// <param name="properties">The properties to send to the service.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="properties"/> is
        /// <see langword="null" />.</exception>
        /// <exception cref="InvalidOperationException"><see cref="Open(int, string)"/> was not
        /// executed prior to Send.</exception>
        public void Send(EventProperties properties)
        {
            ThrowIfDisposed();
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }
            // EventService stays null until Open succeeds and is reset to null by Dispose.
            if (EventService == null)
            {
                throw new InvalidOperationException($"{nameof(Open)} must be called first");
            }
            EventService.SendNotification(properties);
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Closes the service communications channel; after calling, the server address
        /// will not be in a state that can be <see cref="Send(EventProperties)"/> to.
        /// </summary>
        public void Dispose()
        {
            // Guards against running twice when both an explicit Dispose and the finalizer occur.
            if (!_isDisposed)
            {
                try
                {
                    // Method invoked by three actors
                    // First: .NET system on app domain shut down: should already be shutdown, we don't
                    //    have to worry about that
                    // Second: SharePoint/SPEventListener receiver invocation
                    // Third: Garbage collection--at this point client code is not dependent on channel
                    if (EventService is IChannel channel)
                    {
                        // A faulted channel can only be aborted; calling Close on it throws, so
                        // that path is skipped.
                        if (channel.State == CommunicationState.Faulted)
                            channel.Abort();
                        else if (channel.State == CommunicationState.Opened)
                        {
                            // Close on an open channel lets pending one-way messages finish before
                            // the channel is released.
                            channel.Close();
                            ((IDisposable)channel).Dispose();
                        }
                        else
                            ((IDisposable)channel).Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged, not rethrown, because this path can run on the
                    // finalizer thread where an exception would end the process.
                    EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
                }
                // Cleared even if closing failed so no later call reuses a broken channel.
                EventService = null;
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Creates a listening address over the protocol scheme for the given port and path.
        /// </summary>
        /// <param name="port">Port number to bind to.</param>
        /// <param name="path">Specific port location.</param>
        /// <returns>A formatted path and port that can be used to create the listening connnection.</returns>
        /// <exception cref="ArgumentNullException">Path either null, empty or white space.</exception>
        public static string CreateAddress(int port, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException(nameof(path));
            }
            return $"net.tcp://localhost:{port}/{path}/SPEventListener";
        }

        /// <summary>
        /// Parses the connection port and name that
        /// <see cref="EventListenerClient.CreateEventListener(string, string, EventListenerClient.ScopeType, string, System.Collections.Generic.List{string}, string)"/>
        /// put in <see cref="Microsoft.SharePoint.SPEventReceiverDefinition.Data"/>.
        /// </summary>
        /// <param name="data">Parsed data.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="data"/> is blank.</exception>
        /// <exception cref="FormatException">Thrown when the data is not in the correct format</exception>
        public static (int port, string name) ParseReceiverData(string data)
        {
            // Blank data is rejected before splitting so an empty string never becomes a zero-part
            // format error.
            if (string.IsNullOrWhiteSpace(data))
            {
                throw new ArgumentNullException(nameof(data));
            }
            // Make sure data is in the correct format
            string[] args = data.Split(new[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
            // Empty entries are dropped first, so "9705;;abc" still passes as two parts, while
            // "9705;a;b" is rejected.
            if (args.Length != 2)
            {
                throw new FormatException($"Value '{data}' not in correct format");
            }
            // Invariant culture keeps parsing independent of the server's regional settings; the
            // number's range is not checked here.
            if (!int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int port))
            {
                throw new FormatException($"Invalid port: {args[0]}");
            }
            return (port, args[1]);
        }

        /// <summary>
        /// Creates the data for an event receiver <see cref="Microsoft.SharePoint.SPEventReceiverDefinition.Data"/> value.
        /// </summary>
        /// <param name="port">Port to use for connection.</param>
        /// <param name="data">Additional data to encode in connect information.</param>
        /// <returns>No protection has been enabled for the SPEventRecevierDefinition.Data bytes; it is the responsiblity
        /// of the client (caller) to encrypt the connect data.</returns>
        public static string CreateReceiverData(int port, string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                throw new ArgumentNullException(nameof(data));
            }
            // Example: port 9705 and data "abc" give "9705;abc", the form ParseReceiverData reads
            // back.
            return $"{port}{DELIMITER}{data}";
        }

        /// <summary>
        /// Creates a channel from the specified binding and address, using the
        /// <see cref="ChannelFactory{TChannel}"/> to decide what interface the channel
        /// supports.
        /// </summary>
        /// <param name="binding">Binding from which the desired channel will be built.</param>
        /// <param name="address">Address of the event service.</param>
        /// <returns>Service communications channel.</returns>
        /// <remarks>
        /// The virtual method allows for a test harness to validate the parameters in a console window
        /// when testing direct against the live service.
        /// </remarks>
        protected virtual IEventService InvokeCreateChannel(NetTcpBinding binding, EndpointAddress address)
        {
            return ChannelFactory<IEventService>.CreateChannel(binding, address);
        }
    }
}
