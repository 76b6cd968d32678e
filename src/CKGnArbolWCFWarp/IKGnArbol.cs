/*
 * Declares the COM-visible interface that KGnArbol implements for Set_Appserver and the login,
 * generic, date, program path, RMT, company and SQL calls; the AS_ data calls come through
 * IAppServer instead.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnArbolBD
{
    [ComVisible(true), Guid("D5D068E2-1A3C-4910-B55A-7C029CC695EE")]
    public interface IKGnArbol
    {
        void Set_Appserver(String pStServidor, String pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
