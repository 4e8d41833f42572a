/*
 * Declares the COM-visible contract the client class implements; object parameters carry COM
 * variants that the implementation casts to the service's object[] shapes.
 */
using System.Runtime.InteropServices;
using Midas;
using System;

namespace PayrollBridge
{
    /// <summary>
    /// COM callers bind to this fixed GUID and to the declared member order, so changing either
    /// breaks registered clients.
    /// </summary>
    [ComVisible(true),Guid("B817BDF5-2814-4056-A975-EC309BABEB92")]
    public interface IPayrollBridge
    {
        void Set_Appserver(string address, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
