// Stand-in for the application server behind KactusClient.ServiceReference.IKactusService, which
// can't be had here: it hosts KactusService on net.tcp://localhost:{port}/.
using System;
using System.ServiceModel;

namespace KactusServer
{
    public static class Servidor
    {
        /// <summary>
        /// Opens the stand-in server on the given TCP port and returns the opened host.
        /// </summary>
        public static System.ServiceModel.ServiceHost Abrir(int puerto)
        {
            System.ServiceModel.ServiceHost host = new System.ServiceModel.ServiceHost(typeof(KactusService));
            host.AddServiceEndpoint(typeof(KactusClient.ServiceReference.IKactusService),
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int puerto = System.Int32.Parse(args[0]);
            Abrir(puerto);
            Console.WriteLine("KactusServer escuchando en net.tcp://localhost:" + puerto + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
