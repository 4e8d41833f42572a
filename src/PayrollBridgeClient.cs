/*
 * Adapts COM variant arguments, such as DBNull, single values and boxed arrays, to the object[]
 * parameters of IPayrollService, and sends every call through the one channel field. Set_Appserver
 * stores the address pair and builds that channel, and ProgramLogin stores the login input;
 * InicializaServer replays both to rebuild the session. AS_ApplyUpdates, AS_GetRecords and
 * EjecutarSQL reconnect and retry once on connection loss or timeout, while AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest retry only on connection loss. Most other
 * calls report both cases as a COMException carrying InactivityMessage, and server faults are
 * never retried.
 */
using System.Runtime.InteropServices;
using Midas;
using System;
using System.ServiceModel;
using KactusDiscovery;
using PayrollBridge.ServiceReference;

namespace PayrollBridge
{
    /// <summary>
    /// COM entry point for older clients. Each call is forwarded to the WCF channel, and
    /// every failure reaches the caller as a COMException. Set_Appserver and ProgramLogin must run
    /// first, because the reconnect paths replay the address and login data they store.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("80796184-ACD0-40F3-9262-6A3395a0a9e2"), ProgId("KNmDptdoBD.KNmDptdo")]
    public class PayrollBridgeClient : IPayrollBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Starts with no channel; Set_Appserver has to run before any call can reach the service.
        /// </summary>
        public PayrollBridgeClient() { }

        /// <summary>
        /// FaultException is caught before CommunicationException because it derives from it; in
        /// the other order a server-side fault would trigger a reconnect and a second apply instead
        /// of reaching the caller.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object resultado = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM marshals as a null variant
                // rather than an empty one.
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and repeats the stored login, then sends the same delta
                // once more; a replayed login that returns 1 surfaces here as the COMException
                // from InicializaServer.
                InicializaServer();
                object resultado = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (TimeoutException)
            {
                // A timeout takes the same reconnect path here, unlike AS_DataRequest, where a
                // timeout is reported with InactivityMessage.
                InicializaServer();
                object resultado = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (Exception ex)
            {
                // Any other exception is reported with its full type name put directly in front of
                // its message, with no separator, so the text starts with, for example,
                // System.InvalidCastException.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text from the COM side becomes an empty string before it goes to the
            // service.
            if (CommandText == null) CommandText = "";
            // A DBNull parameter becomes an empty string, which the next line wraps as the
            // one-element array {""}; any other non-array value, say 5, is wrapped as {5}, while
            // an object[] passes through unchanged.
            if (Params is DBNull) Params = "";
            object[] pParams = Params is object[] ? (object[])Params : new object[]{Params};
            try
            {
                object resultado = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // The parameters the service returns in pParams are dropped, and the caller's
                // Params comes back as an empty string after each successful call, retries
                // included.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object resultado = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resultado = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Data must be DBNull or an object[]; DBNull becomes {""}, and any other type fails
            // this cast before the try block, so it is not converted to a COMException.
            object[] pData = Data is DBNull ? new object[] { "" } : (object[])Data;
            try
            {
                return channel.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only connection loss is retried in this method. A timeout is reported with the
                // fixed text in InactivityMessage.
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException ex)
            {
                // The text is the type name joined directly to InactivityMessage, so the caller
                // sees System.TimeoutException followed at once by the message.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Handled like AS_DataRequest: only connection loss rebuilds the channel and retries, and
        /// a timeout becomes InactivityMessage.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by reference, and its returned value reaches the COM
        /// caller, on the retry as well.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through as it is, without the DBNull conversion AS_DataRequest applies to
        /// Data.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Nothing here reconnects: connection loss is reported with only the exception message,
        /// without the type name the other branches add, and Params and OwnerData pass through
        /// without DBNull conversion.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fixed user-facing text sent in place of the exception message when a call times out, and
        /// in the later methods also when the connection is lost.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The single proxy that every call goes through; it stays null until Set_Appserver runs,
        /// so earlier calls fail with a NullReferenceException that the general catch turns into a
        /// COMException.
        /// </summary>
        private IPayrollService channel;
        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so that InicializaServer can log in
        /// again on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the outputs of the replayed login; only g_Txterror is read, as the
        /// COMException text when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Arguments of the last Set_Appserver call, reused when InicializaServer rebuilds the
        /// channel.
        /// </summary>
        private string g_address;
        private string g_service;

        /// <summary>
        /// Because the contract requires a session, a new channel starts a new session, so the
        /// stored login is repeated on it before the failed call is retried.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_address, g_service);

            // Only a result of 1 raises; any other result, including the 0 that ProgramLogin
            // returns on connection loss or timeout, lets the caller go on to its retry.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Unlike the other calls, connection loss and timeout are not thrown here: the method
        /// returns 0, sets p_data_out to a boxed 0 and puts the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so a later reconnect replays
                // this input even when this attempt fails.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;

                object[] pDataOUT;
                int resultado = channel.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }


        /// <summary>
        /// Input other than DBNull must be an object[], and a wrong type fails the cast outside the
        /// try block. No reconnect is tried: connection loss and timeout both become
        /// InactivityMessage, with the type name put directly in front.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {    
            object[] pData;
            if (pDataIN is DBNull)//Para funciones sin parametros de entrada
                pData = new object[]{""};
            else
                pData = (object[])pDataIN;
            try
            {

                object[] _pDataOUT;
                int resultado = channel.Generic(pData, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The type name and the text are joined with two spaces here, so the text reads
        /// System.TimeoutException, two spaces, then InactivityMessage; nothing reconnects, so the
        /// channel stays broken until a reconnecting call or Set_Appserver replaces it.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The argument passes straight to the service, and errors use the same two-space format as
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma is cast inside the try, so a non-array argument comes back as a
        /// COMException naming InvalidCastException; pDataOUT is assigned only when the call
        /// returns.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataOUT;
                channel.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try, so a wrong input type is reported through the general
        /// catch; the service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return channel.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Handled like GenerarRMT, but without a result; connection loss and timeout both end in
        /// InactivityMessage.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                channel.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, both connection loss and timeout rebuild the channel, replay the
        /// login and send the statement a second time, casting the input again for the retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataOUT;
                int resultado = channel.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] _pDataOUT;
                int resultado = channel.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] _pDataOUT;
                int resultado = channel.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Set_Appserver(string address, string service) 
        { 
            // The address pair is stored before the channel is built, so that InicializaServer
            // reconnects to the same endpoint.
            g_address = address; 
            g_service = service;
            // This replaces channel with a new one, and every later call uses it. The old channel
            // is aborted first so it releases its connection; a reconnect replaces it when it is
            // faulted or its server is gone, where Close would throw.
            if (channel != null)
                ((IClientChannel)channel).Abort();
            // Dispose and this method cast channel to IClientChannel, so the Channel that
            // ServiceWrapper supplies must implement that interface.
            channel = new ServiceWrapper<IPayrollService>(address, service).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A faulted channel is aborted because WCF rejects Close in the Faulted state, and any
        /// other state is closed normally. The field keeps the closed proxy, so later calls on this
        /// object fail until Set_Appserver builds a new one.
        /// </summary>
        public void Dispose()
        {
            if (channel != null)
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                    ((IClientChannel)channel).Abort();
                else
                    ((IClientChannel)channel).Close();
        }
    }
}
