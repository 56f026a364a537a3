using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the client channel of contract T to the application server at
    /// net.tcp://{pStServidor}:{pStPuerto}/, on a session-carrying TCP binding without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// pStServidor is the server's host name, pStPuerto its TCP port.
        /// </summary>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            System.ServiceModel.ChannelFactory<T> factory = new System.ServiceModel.ChannelFactory<T>(
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                new System.ServiceModel.EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
