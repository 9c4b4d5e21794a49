/*
 * Declares the COM-visible contract, under a fixed GUID, that KSlJurad implements so COM clients
 * can set the service address, log in and call the service operations.
 */
using System;
using System.Runtime.InteropServices;
using Midas;


namespace KSlJuradBD
{
	[ComVisible(true), Guid("4DF3DB21-01E4-484C-B835-A931686328B9")]
	public interface IKSlJurad
	{
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// A return of 1 marks a failed login, and KSlJurad also returns 1 on a network failure.
        /// </summary>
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
