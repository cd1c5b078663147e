/*
 * Declares the COM-visible contract that COM clients use to reach the data-layer service: server
 * selection, login, generic calls, server date, SQL execution and related operations. Each one
 * takes or returns loosely typed object values.
 */
using System;
using System.Runtime.InteropServices;

namespace KPnMeltavexBD
{
    [ComVisible(true), Guid("1237AD45-1BF4-4C73-ABF8-3EC63410407F")]
    public interface IKPnMeltavex
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
