using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a client channel of contract T to net.tcp://{valueA}/{valueB}, where valueA is the
    /// server's host:port and valueB the service's name on it. The contract requires a session,
    /// which net.tcp gives without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
