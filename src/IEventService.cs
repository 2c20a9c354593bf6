using System.ServiceModel;

namespace AutoMate.Triggers.SPEventListener
{
    /// <summary>
    /// Event service for sending event notifications
    /// </summary>
    /// <remarks>
    /// This interface must be implemented both by the SPEventListener.Service
    /// service (which can deserialize it) as well as clients (which can
    /// serialize it).
    /// </remarks>
    [ServiceContract(Namespace = "http://SPEventListener")]
    public interface IEventService
    {
        /// <summary>
        /// Sends an event notification.
        /// </summary>
        /// <param name="properties">Payload.</param>
        [OperationContract]
        void SendNotification(EventProperties properties);
    }
}
