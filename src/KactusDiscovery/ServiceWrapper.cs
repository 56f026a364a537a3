using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the client channel of contract T to the application server at
    /// net.tcp://{valueA}:{valueB}/, on a session-carrying TCP binding without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// valueA is the server's host name, valueB its TCP port.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            System.ServiceModel.ChannelFactory<T> factory = new System.ServiceModel.ChannelFactory<T>(
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                new System.ServiceModel.EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
