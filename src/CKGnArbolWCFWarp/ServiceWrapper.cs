namespace KactusDiscovery
{
    using System.ServiceModel;

    public class ServiceWrapper<T>
    {
        private readonly T channel;

        public ServiceWrapper(string host, string port)
        {
            string service = typeof(T).Name.StartsWith("I") ? typeof(T).Name.Substring(1) : typeof(T).Name;
            EndpointAddress address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, service));
            // Transport security has to match the binding of the server endpoint.
            channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
