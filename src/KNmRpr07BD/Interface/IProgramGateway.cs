/*
 * Declares the COM-visible operations that KNmRpr07 forwards to the remote service. Inputs and
 * outputs are untyped objects that carry object arrays, and results come back through return
 * values and out parameters. In the shown implementation, Set_Appserver must be called before any
 * other member.
 */
using System;
using System.Runtime.InteropServices;
namespace KNmRpr07BD
{
    [ComVisible(true)]
    [Guid("7E7979E3-972B-4DB5-8B66-EB3DD5066486")]
    public interface IProgramGateway
    {
        void Set_Appserver(string hostPuerto, string servicio);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(object pDataIN);        
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
