/*
 * Declares the COM-visible contract for the KNmRTPRO class, letting COM clients set a server, log
 * in and make generic, date, program-path, remote, company and SQL calls with loosely typed Object
 * values.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRTPROBD
{
   [GuidAttribute("6555D266-B2D5-4E0A-83EE-0ECEA0787190"), ComVisible(true)]
   public interface IKNmRTPRO
   {
      /// <summary>
      /// In the implementing class this builds the service channel, so it must be called first.
      /// </summary>
      void Set_Appserver(string pStServidor, string pStPuerto);

      int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

      int Generic(Object pDataIN, out Object pDataOUT);

      System.DateTime BuscarFechaServidor();

      void ActualizarSalidas(string pStCodProg);

      void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

      int GenerarRMT(Object pDataIN);
      void AsignaEmpresa(Object pDataIN);

      int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
   }
}
