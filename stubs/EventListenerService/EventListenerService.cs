// Stand-in for the automation server's listener service, which is another program: it receives
// the receivers' events over net.tcp and prints one line for each.
using System;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using AutoMate.Utilities.v11;

namespace AutoMate.Triggers.SPEventListener.Service
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class EventListenerService : IEventService
    {
        private readonly Action<EventProperties> _received;

        public EventListenerService(Action<EventProperties> received)
        {
            _received = received;
        }

        public void SendNotification(EventProperties properties)
        {
            _received(properties);
        }

        /// <summary>
        /// Hosts this service at the address that receivers with data "port;name" send to.
        /// </summary>
        public ServiceHost Open(int port, string name)
        {
            var host = new ServiceHost(this);
            // Mono's net.tcp listener can lose a connection that comes in while an earlier one is
            // closing, so one is served at a time; and it can miss one that comes in just as it
            // starts to wait, until ReceiveTimeout ends that wait.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1 });
            var binding = new NetTcpBinding(SecurityMode.None) { ReceiveTimeout = TimeSpan.FromSeconds(1) };
            host.AddServiceEndpoint(typeof(IEventService), binding, SPEventService.CreateAddress(port, name));
            host.Open();
            return host;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: EventListenerService.exe NAME [PORT]");
                return 2;
            }
            var port = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : InfoManagerConstants.SHAREPOINT_LISTENER_TCPPORT;
            new EventListenerService(Print).Open(port, args[0]);
            Console.WriteLine($"listening on {SPEventService.CreateAddress(port, args[0])}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void Print(EventProperties properties)
        {
            var members = typeof(EventProperties).GetProperties()
                .Select(member => (member.Name, Value: member.GetValue(properties) as string))
                .Where(member => !string.IsNullOrEmpty(member.Value))
                .Select(member => $"{member.Name}={member.Value}");
            Console.WriteLine($"{properties.EventName}: {string.Join(" ", members)}");
        }
    }
}
