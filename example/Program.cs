/*
 * Drives the bridge the way a COM client would, against a live server named on the command line.
 * It points the bridge at the address and service and logs in. It prints the login answer and the
 * server time, then reads records from the named provider through IAppServer and prints the packet
 * as UTF-8 text.
 */
using System;
using System.Text;
using Midas;
using PayrollBridge;

namespace Example
{
    /// <summary>
    /// Does a COM client's part: Example.exe ADDRESS SERVICE USER PASSWORD PROVIDER.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PayrollBridgeClient bridge = new PayrollBridgeClient();
            bridge.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int code = bridge.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + string.Join(",", (object[])dataOut) + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());

            IAppServer appServer = bridge;
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            // DBNull.Value and null are the empty parameters and owner data, and the cast expects
            // the packet as a byte array.
            byte[] packet = (byte[])appServer.AS_GetRecords(args[4], 10, out recsOut, 0, "SELECT 1", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(packet) + " RecsOut=" + recsOut);

            // Closes the bridge's channel; the tests expect any later call on it to throw
            // COMException.
            bridge.Dispose();
        }
    }
}
