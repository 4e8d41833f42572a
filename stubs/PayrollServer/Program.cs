// Stand-in for the payroll application server, which can't be had: PayrollServer.exe PORT SERVICE
// hosts IPayrollService at net.tcp://localhost:PORT/SERVICE and prints a line for each call.
using System;
using System.IO;
using System.ServiceModel;
using PayrollBridge.ServiceReference;

namespace PayrollServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], Console.Out);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Opens the host, one PayrollService per session, and writes its lines to log.
        /// </summary>
        public static ServiceHost Start(int port, string service, TextWriter log)
        {
            string address = "net.tcp://localhost:" + port + "/" + service;
            PayrollService.Log = TextWriter.Synchronized(log);
            ServiceHost host = new ServiceHost(typeof(PayrollService));
            host.AddServiceEndpoint(typeof(IPayrollService), new NetTcpBinding(SecurityMode.None), address);
            host.Description.Behaviors.Find<System.ServiceModel.Description.ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            PayrollService.Log.WriteLine("listening on " + address);
            return host;
        }
    }
}
