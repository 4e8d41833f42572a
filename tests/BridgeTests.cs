using System.IO;
using System.ServiceModel;
using System.Threading;
using PayrollBridge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs the stand-in app server in-process on its own localhost port and reaches it
    /// through PayrollBridgeClient, as a COM client does.
    /// </summary>
    public class BridgeTests
    {
        private const string Service = "Payroll";
        private static int lastPort = 8700;

        private readonly int port = Interlocked.Increment(ref lastPort);
        private readonly StringWriter log = new StringWriter();

        private ServiceHost StartServer()
        {
            return PayrollServer.Program.Start(port, Service, log);
        }

        private PayrollBridgeClient Connect()
        {
            PayrollBridgeClient bridge = new PayrollBridgeClient();
            bridge.Set_Appserver("localhost:" + port, Service);
            return bridge;
        }

        [Fact]
        public void ProgramLogin_returns_the_user_or_the_error()
        {
            using (StartServer())
            {
                PayrollBridgeClient bridge = Connect();
                object dataOut;
                string error;

                Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);

                Assert.Equal(1, bridge.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Equal("No user was given", error);
            }
        }
    }
}
