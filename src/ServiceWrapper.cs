using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the app server at net.tcp://{address}/{service}, where address is
    /// the server's host:port and service the name of its service. The contract requires a session,
    /// so the binding is net.tcp, without transport security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string address, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + address + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
