using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Midas;
using PayrollBridge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs the stand-in app server in-process on its own localhost port and reaches it
    /// through PayrollBridgeClient, as a COM client does.
    /// </summary>
    public class BridgeTests : IDisposable
    {
        private const string Service = "Payroll";
        /// <summary>
        /// Expected end of the message when a lost connection is not retried; see the last test.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Interlocked.Increment gives the first instance 8701, the next 8702 and so on, so tests
        /// running in parallel bind distinct ports.
        /// </summary>
        private static int lastPort = 8700;

        private readonly int port = Interlocked.Increment(ref lastPort);
        private readonly StringWriter log = new StringWriter();
        private ServiceHost host;
        /// <summary>
        /// These are fields because LogIn writes dataOut and error, and tests reuse them as out and
        /// ref targets.
        /// </summary>
        private object ownerData;
        private object dataOut;
        private string error;

        public BridgeTests()
        {
            host = PayrollServer.Program.Start(port, Service, log);
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Reopens on the same port, so the address still answers but the bridge's channel is gone.
        /// The new session has no user, and the stub refuses every call except ProgramLogin until
        /// one is set.
        /// </summary>
        private void RestartServer()
        {
            host.Close();
            host = PayrollServer.Program.Start(port, Service, log);
        }

        private PayrollBridgeClient Connect()
        {
            PayrollBridgeClient bridge = new PayrollBridgeClient();
            bridge.Set_Appserver("localhost:" + port, Service);
            return bridge;
        }

        /// <summary>
        /// The stub takes the first item as the user, so "ana" logs the session in; the return code
        /// is not checked here.
        /// </summary>
        private PayrollBridgeClient LogIn()
        {
            PayrollBridgeClient bridge = Connect();
            bridge.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error);
            return bridge;
        }

        /// <summary>
        /// Only valid for byte[] results; the stub's AS_GetRecords returns its text as UTF-8 bytes.
        /// </summary>
        private static string Packet(object result)
        {
            return Encoding.UTF8.GetString((byte[])result);
        }

        [Fact]
        public void ProgramLogin_returns_the_user_or_the_error()
        {
            PayrollBridgeClient bridge = Connect();
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);

            // An empty first item makes the stub return 1 with this error text, and its dataOut is
            // an empty array.
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("No user was given", error);
        }

        [Fact]
        public void AS_GetRecords_sends_empty_command_and_wrapped_params()
        {
            IAppServer bridge = LogIn();
            int recsOut;
            object parameters = DBNull.Value;
            object packet = bridge.AS_GetRecords("Empleados", 7, out recsOut, 0, null, ref parameters, ref ownerData);
            // Null CommandText is expected to reach the server as "", and DBNull params as a
            // one-item array holding "". Text quotes strings, so the packet reads command="" and
            // params={""}.
            Assert.Equal("provider=Empleados;command=\"\";params={\"\"}", Packet(packet));
            // The stub echoes Count as RecsOut.
            Assert.Equal(7, recsOut);

            parameters = 42;
            packet = bridge.AS_GetRecords("Empleados", 3, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            // A scalar 42 is expected to be wrapped as {42}, and the caller's parameters to read
            // "" afterwards.
            Assert.Equal("provider=Empleados;command=\"SELECT\";params={42}", Packet(packet));
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_ApplyUpdates_returns_DBNull_for_a_null_result()
        {
            int errorCount;
            // The stub returns null, and the bridge is expected to hand back DBNull.Value instead.
            Assert.Same(DBNull.Value, LogIn().AS_ApplyUpdates("Empleados", "delta", -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // The log line ends in ", )" because a null OwnerData goes through Convert.ToString
            // and gives "".
            Assert.Contains("AS_ApplyUpdates(\"Empleados\", \"delta\", -1, )", log.ToString());
        }

        [Fact]
        public void AS_DataRequest_sends_DBNull_as_an_empty_item_and_refuses_a_non_array()
        {
            IAppServer bridge = LogIn();
            Assert.Equal("Empleados:{\"\"}", bridge.AS_DataRequest("Empleados", DBNull.Value));
            Assert.Equal("Empleados:{\"a\",1}", bridge.AS_DataRequest("Empleados", new object[] { "a", 1 }));

            // A string is not an array, so the call is expected to throw before anything is sent,
            // and "Cargos" never appears in the log.
            Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("Cargos", "a"));
            Assert.DoesNotContain("Cargos", log.ToString());
        }

        [Fact]
        public void AS_GetProviderNames_lists_the_providers_used()
        {
            IAppServer bridge = LogIn();
            bridge.AS_DataRequest("Empleados", DBNull.Value);
            bridge.AS_DataRequest("Cargos", DBNull.Value);
            // The stub lists providers in first-use order, without duplicates, for this session
            // only.
            Assert.Equal("Empleados,Cargos", bridge.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_returns_the_server_answer()
        {
            ownerData = "owner";
            Assert.Equal("Empleados:params:\"owner\"", LogIn().AS_GetParams("Empleados", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_returns_the_server_answer()
        {
            Assert.Equal("Empleados:row:\"r1\":2", LogIn().AS_RowRequest("Empleados", "r1", 2, ref ownerData));
        }

        [Fact]
        public void AS_Execute_returns_Params_from_the_server()
        {
            object parameters = "p1";
            LogIn().AS_Execute("Empleados", "UPDATE", ref parameters, ref ownerData);
            // The stub writes its answer back into Params, and the test expects that value in the
            // caller's variable.
            Assert.Equal("Empleados:UPDATE:\"p1\"", parameters);
        }

        [Fact]
        public void Generic_sends_DBNull_as_an_empty_item_and_returns_the_answer()
        {
            PayrollBridgeClient bridge = LogIn();
            // DBNull becomes {""}, so the stub counts one item and echoes it.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(2, bridge.Generic(new object[] { "f", 3 }, out dataOut));
            Assert.Equal(new object[] { "f", 3 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_server_clock()
        {
            // The server time is read before either bound, so DateTime.Now as the upper bound
            // comes later. Both sides use the same machine clock.
            Assert.InRange(LogIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            LogIn().ActualizarSalidas("P01");
            Assert.Contains("ActualizarSalidas(\"P01\")", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_returns_a_path_per_program()
        {
            LogIn().BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "ana", out dataOut);
            // The stub joins the user code and each program code with "/".
            Assert.Equal(new object[] { "ana/P01", "ana/P02" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_returns_the_server_answer()
        {
            Assert.Equal(3, LogIn().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_reaches_the_server()
        {
            LogIn().AsignaEmpresa(new object[] { "E01" });
            Assert.Contains("AsignaEmpresa({\"E01\"})", log.ToString());
        }

        [Fact]
        public void EjecutarSQL_returns_the_server_answer()
        {
            Assert.Equal(0, LogIn().EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            PayrollBridgeClient bridge = LogIn();
            bridge.Dispose();
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }

        [Fact]
        public void Server_faults_reach_the_caller_as_COMException()
        {
            PayrollBridgeClient bridge = Connect();
            // A FaultException thrown by the server is expected to surface as a COMException with
            // the same message. Here the session never logged in.
            Assert.Equal("BuscarFechaServidor: the session is not logged in", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);

            bridge = LogIn();
            Assert.Equal("ProviderName is empty", Assert.Throws<COMException>(() => bridge.AS_GetParams("", ref ownerData)).Message);
        }

        [Fact]
        public void A_lost_connection_is_rebuilt_and_the_login_replayed()
        {
            // Each RestartServer drops the channel. The three calls below use different shapes and
            // are expected to succeed, which the new session allows only after the login is sent
            // again.
            PayrollBridgeClient bridge = LogIn();
            int count;
            object parameters = "p";
            RestartServer();
            object packet = bridge.AS_GetRecords("Empleados", 1, out count, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("provider=Empleados;command=\"SELECT\";params={\"p\"}", Packet(packet));

            RestartServer();
            Assert.Same(DBNull.Value, bridge.AS_ApplyUpdates("Empleados", "delta", -1, out count, ref ownerData));

            RestartServer();
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
        }

        [Fact]
        public void ProgramLogin_on_a_lost_connection_returns_0_with_the_error()
        {
            PayrollBridgeClient bridge = LogIn();
            host.Close();
            // With the host closed and not restarted, ProgramLogin is expected to return 0 rather
            // than throw. It puts the int 0 in dataOut and a non-empty error.
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void A_lost_connection_without_retry_reports_the_inactivity_text()
        {
            PayrollBridgeClient bridge = LogIn();
            host.Close();
            COMException e = Assert.Throws<COMException>(() => bridge.Generic(DBNull.Value, out dataOut));
            // The message is expected to be the exception's full type name followed directly by
            // the Inactivity text. Regex.Escape matches that text literally.
            Assert.Matches(@"^System\.[\w.]+Exception" + Regex.Escape(Inactivity) + "$", e.Message);
        }
    }
}
