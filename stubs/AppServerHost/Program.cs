// Stands in for the Kactus app server: hosts KGnLgmsiService at net.tcp://{server}/{service}
// with the binding that KactusDiscovery.ServiceWrapper uses, and runs until it is killed.
using System;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServerHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string lStServer = args.Length > 0 ? args[0] : "127.0.0.1:8523";
            string lStService = args.Length > 1 ? args[1] : "KGnLgmsi";
            AbrirServidor(lStServer, lStService);
            Console.WriteLine("Escuchando en net.tcp://" + lStServer + "/" + lStService);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost AbrirServidor(string pStServer, string pStService)
        {
            ServiceHost lHost = new ServiceHost(typeof(KGnLgmsiService));
            lHost.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://" + pStServer + "/" + pStService);
            lHost.Open();
            return lHost;
        }
    }
}
