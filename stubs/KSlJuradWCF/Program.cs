// Stand-in for the application server that KSlJurad talks to, which can't be had here. It hosts
// the IJuradWcfService contract over net.tcp and keeps its data in one in-memory SQLite database.
using System;
using System.ServiceModel;
using System.Threading;
using KSlJuradBD.ServiceReference;

namespace KSlJuradWCF
{
    public static class Program
    {
        /// <summary>
        /// KSlJuradWCF.exe host:port service user password
        /// </summary>
        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0], args[1], args[2], args[3]);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service at net.tcp://{hostPort}/{servicio}. Logins must match usuario and clave.
        /// </summary>
        public static ServiceHost Abrir(string hostPort, string servicio, string usuario, string clave)
        {
            JuradWcfService.Usuario = usuario;
            JuradWcfService.Clave = clave;
            ServiceHost host = new ServiceHost(typeof(JuradWcfService));
            host.AddServiceEndpoint(typeof(IJuradWcfService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + hostPort + "/" + servicio);
            host.Open();
            return host;
        }
    }
}
