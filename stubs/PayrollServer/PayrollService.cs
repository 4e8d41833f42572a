// Stand-in for the payroll application server's service: each answer is built from the call's own
// input. Mono's WCF serializes no object[] inside an object, so object results are text or byte[].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using PayrollBridge.ServiceReference;

namespace PayrollServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class PayrollService : IPayrollService
    {
        public static TextWriter Log = Console.Out;

        private string user;
        private readonly List<string> providers = new List<string>();

        private static string Text(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return "{" + string.Join(",", items.Select(Text)) + "}";
            return value is string ? "\"" + value + "\"" : Convert.ToString(value);
        }

        private void Received(string operation, params object[] args)
        {
            Log.WriteLine(operation + "(" + string.Join(", ", args.Select(Text)) + ")");
            if (user == null)
                throw new FaultException(operation + ": the session is not logged in");
        }

        private void Provider(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new FaultException("ProviderName is empty");
            if (!providers.Contains(name))
                providers.Add(name);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log.WriteLine("ProgramLogin(" + Text(pDataIN) + ")");
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : null;
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(name))
            {
                pStError = "No user was given";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { name };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Provider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Provider(ProviderName);
            RecsOut = Count;
            return Encoding.UTF8.GetBytes("provider=" + ProviderName + ";command=" + Text(CommandText) + ";params=" + Text(Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return ProviderName + ":" + Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName, OwnerData);
            Provider(ProviderName);
            return ProviderName + ":params:" + Text(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            return ProviderName + ":row:" + Text(Row) + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
            Params = ProviderName + ":" + CommandText + ":" + Text(Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)(pStCodUsua + "/" + code)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
