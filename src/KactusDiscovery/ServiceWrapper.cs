using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a WCF client channel for the contract T at the app server on host and port. The
    /// contract requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
