/*
 * Exposes a COM object that forwards every call to a WCF service channel held in com, covering
 * both the AS_ provider calls of IAppServer and the custom IKNmRTPRO calls. Set_Appserver must run
 * first because it builds that channel. Until then, calls through the null channel fail, and the
 * catch-all handlers report that as a COMException. The server, port and last login payload are
 * kept in fields so InicializaServer can rebuild the channel and log in again, after which several
 * methods repeat the failed call once. WCF errors are turned into COMException for the COM caller,
 * and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;


namespace KNmRTPROBD
{
   /// <summary>
   /// Registered with a fixed class id and ProgId. AutoDual publishes a class interface with the
   /// public members, including the AS_ methods and Dispose, to both late-bound and early-bound COM
   /// clients.
   /// </summary>
   [ComVisible(true)]                                            //Permite visibilidad a los objetos para Com
   [ClassInterface(ClassInterfaceType.AutoDual)]                    //Empaqueta la clase como un IDispatch 
   [Guid("9823D8D8-A4AB-49CC-9E77-54B01718992C")]                  //Identificador del objeto
   [ProgId("KNmRTPROBD.KNmRTPRO")]              //Nombre COM del objeto
   public class KNmRTPRO : IKNmRTPRO, IAppServer, IDisposable     //Nombre de la clase e interfaces a las que hereda
   {
      #region Declaracion de Variables

      /// <summary>
      /// Null until Set_Appserver runs, and replaced by each later Set_Appserver call, including
      /// those made by InicializaServer.
      /// </summary>
      private KNmRTPROBD.ServiceReference.IAppServerService com;       //Declaracion de variable del Canal de Comunicación con WCF

      /// <summary>
      /// Appended to the exception type name when a communication or timeout error is reported. The
      /// AS_ methods join the two with no space, and the later methods use two spaces.
      /// </summary>
      private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; //Valor por defecto

      /// <summary>
      /// Login payload remembered by ProgramLogin so InicializaServer can log in again with the
      /// same data after rebuilding the channel.
      /// </summary>
      private Object g_data_in;
      /// <summary>
      /// Receive the outputs of the automatic re-login. g_Txterror becomes the COMException message
      /// when that login returns 1.
      /// </summary>
      private Object g_data_out;
      private string g_Txterror;
      /// <summary>
      /// Stored by Set_Appserver and reused by InicializaServer to rebuild the channel to the same
      /// endpoint.
      /// </summary>
      private string g_servidor;
      private string g_puerto;

      #endregion

      #region Constructor de la Clase

      /// <summary>
      /// Leaves com unset, so Set_Appserver has to be called before any service method.
      /// </summary>
      public KNmRTPRO()                                           //Constructor de la Clase
      {
      }

      #endregion

      #region Metodos Appserver

      public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
      {
         object rs;
         // Catch order matters here: FaultException derives from CommunicationException, so it
         // must be caught first or server-side faults would trigger a reconnect instead of being
         // reported.
         try
         {
            rs = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            // A null result is returned as DBNull.Value, which COM interop marshals as a null
            // variant.
            return (rs == null) ? DBNull.Value : rs;
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // On a broken channel the connection and login are rebuilt and the call is repeated
            // once. An exception from this repeat is not caught here and leaves the method
            // unconverted.
            InicializaServer();
            object rs2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            return (rs2 == null) ? DBNull.Value : rs2;
         }
         catch (System.TimeoutException ex)
         {
            // A timeout rebuilds the channel for later calls but still throws, so this update is
            // not retried.
            InicializaServer();
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }

      public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
      {
         // A null command becomes an empty string, and a DBNull Params becomes an empty string
         // that the next step wraps into a one-element array.
         if (CommandText == null)
            CommandText = "";
         if (Params is System.DBNull)
            Params = "";
         object[] tmpParams;
         // An object[] is passed through unchanged and any other value is wrapped. For example,
         // Params = 5 gives tmpParams = { 5 }, and DBNull gives { "" }.
         if (Params is object[] && !(Params is System.DBNull))
         {
            tmpParams = (object[])Params;
         }
         else
         {
            tmpParams = new object[1];
            tmpParams[0] = Params;
         }
         object rs;
         try
         {
            rs = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
            // Params is reset to an empty string after the call, so the caller does not receive
            // the tmpParams array as updated by the service.
            Params = "";
            return rs;
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            InicializaServer();
            object rs2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
            Params = "";
            return rs2;
         }
         catch (System.TimeoutException ex)
         {
            InicializaServer();
            // Unlike AS_ApplyUpdates, a timeout here also rebuilds the channel and repeats the
            // call once.
            object rs2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
            Params = "";
            return rs2;
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }

      public object AS_DataRequest(string ProviderName, object Data)
      {
         object[] tmpParams;
         // Any non-DBNull Data must already be an object[]. The cast runs outside the try, so a
         // wrong type throws InvalidCastException directly rather than a COMException.
         if (!(Data is System.DBNull))
            tmpParams = (object[])Data;
         else
         {
            tmpParams = new object[1];
            tmpParams[0] = "";
         }
         try
         {
            return com.AS_DataRequest(ProviderName, tmpParams);
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // Reconnects and repeats the call once, while timeouts are reported without
            // reconnecting.
            InicializaServer();
            return com.AS_DataRequest(ProviderName, tmpParams);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }

      public object AS_GetProviderNames()
      {
         try
         {
            return com.AS_GetProviderNames();
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // Same reconnect-and-retry-once handling as AS_DataRequest.
            InicializaServer();
            return com.AS_GetProviderNames();
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }

      public object AS_GetParams(string ProviderName, ref object OwnerData)
      {
         try
         {
            return com.AS_GetParams(ProviderName, ref OwnerData);
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // Same reconnect-and-retry-once handling, and OwnerData is passed by reference to the
            // repeated call as well.
            InicializaServer();
            return com.AS_GetParams(ProviderName, ref OwnerData);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }

      public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
      {
         try
         {
            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            InicializaServer();
            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }

      public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
      {
         try
         {
            com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // Unlike the other AS_ methods, a broken channel is not rebuilt here, and only the WCF
            // message is passed on.
            throw new COMException(ex.Message);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }

      #endregion

      public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
      {

         try
         {
            // Stored before the cast so that a later InicializaServer can repeat this login even
            // if this attempt fails.
            g_data_in = p_data_in;
            object[] tmpIn = (object[])p_data_in;
            object[] tmpOut;

            int result = com.ProgramLogin(tmpIn, out tmpOut, out p_txtError);
            p_data_out = tmpOut;

            return result;
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // Communication and timeout failures are returned rather than thrown: the result is 0,
            // pDataOUT is set to the integer 0 and the error text goes to p_txtError.
            // InicializaServer treats only a result of 1 as a failed login.
            p_data_out = 0;
            p_txtError = ex.Message;
            return 0;
         }
         catch (System.TimeoutException ex)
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

      public int Generic(object pDataIN, out object pDataOUT)
      {
         object[] tmpParams;
         // A DBNull input becomes { "" }. Any other value must be an object[], and that cast runs
         // before the try.
         if (pDataIN is System.DBNull)
         {
            tmpParams = new object[1];
            tmpParams[0] = "";
         }
         else
            tmpParams = (object[])pDataIN;
         try
         {
            object[] temp_out;
            int result = com.Generic(tmpParams, out temp_out);
            pDataOUT = temp_out;
            return result;
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // No reconnect is attempted here, and both communication and timeout errors report the
            // exception type followed by the inactivity message.
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + ex.Message);
         }
      }


      #region Implementacion de Funciones 

      public System.DateTime BuscarFechaServidor()
      {
         try
         {
            return com.BuscarFechaServidor();
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // This method and the ones after it up to AsignaEmpresa neither reconnect nor retry,
            // and they join the exception type and text with two spaces.
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }

      /// <summary>
      /// Metodo: ACTUALIZAR SALIDAS
      /// Descripción: Genera las salidas de los programas FK programa FK salida, FK programa.
      /// </summary>
      /// <param name="pStCodProg"> CODIGO PROGRAMA</param>
      public void ActualizarSalidas(string pStCodProg)
      {
         try
         {
            com.ActualizarSalidas(pStCodProg);
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }

      public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
      {
         try
         {
            // The cast is inside the try, so a non-array argument is reported as a COMException
            // naming InvalidCastException.
            object[] tmpParams = (object[])pArrPrograma;
            object[] tmpOut;
            com.BuscarPathProgramaArreglo(tmpParams, pStParams, pStTipUsua, pStCodUsua, out tmpOut);
            pDataOUT = tmpOut;
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }

      /// <summary>
      /// Metodo       : GENERAR REMOTE
      /// Descripción  : Obtiene los programas configurados para el cliente usuario
      /// </summary>
      /// <param name="pDataIN"> 0 --> CODIGO REMOTE FK REMOTE 
      ///                        1 --> Tipo Usuario FK USUARIO 
      ///                        2 --> Codigo Usuario FK USUARIO
      /// </param>
      /// <returns>int</returns>
      public int GenerarRMT(object pDataIN)
      {
         try
         {
            // The service's integer result is returned unchanged, and only errors are translated.
            object[] tmpParams = (object[])pDataIN;

            return com.GenerarRMT(tmpParams);
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }

      /// <summary>
      /// Metodo       : ASIGNAR EMPRESA
      /// Descripción  : Asignar Configuración de Empresa para Programa
      /// </summary>
      /// <param name="pDataIN">
      ///   0 --> Tipo de Cliente (1: externo, 2: local)
      ///   1 --> FK COD CLIENTE (BD Local)
      ///   2 --> CODIGO CLIENTE 
      ///   3 --> CODIGO USUARIO
      ///   4 --> NOMBRE USUARIO
      ///   5 --> CODIGO PERFIL  
      ///   6 --> EMPR MACHINE.CONFIG 
      ///   7 --> CONEXION (HCONN)
      /// </param>
      /// <returns>Void</returns>
      public void AsignaEmpresa(object pDataIN)
      {
         try
         {
            object[] tmpParams = (object[])pDataIN;

            com.AsignaEmpresa(tmpParams);
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (System.TimeoutException ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }

      /// <summary>
      /// Metodo       : Ejecutar SQL
      /// Descripción  : Ejecuta SQL
      /// </summary>
      /// <param name="pDataIN">
      ///     [0] --> Tipo
      ///     [1] --> SQL
      /// </param>
      /// <pDataOUT name="pDataOUT">
      ///    Retorna Datos
      /// </pDataOUT>      
      /// <param name="pStError">Envia error en variable</param>
      /// <returns>Int</returns>
      public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
      {
         try
         {
            object[] tmpParams = (object[])pDataIN;

            object[] tmpOut;
            int result = com.EjecutarSQL(tmpParams, out tmpOut, out pStError);
            pDataOUT = tmpOut;
            return result;
         }
         catch (System.ServiceModel.FaultException ex)
         {
            throw new COMException(ex.Message);
         }
         catch (System.ServiceModel.CommunicationException ex)
         {
            // Retries once after rebuilding the channel. pDataIN is cast again because tmpParams
            // from the try block is out of scope in this handler.
            InicializaServer();
            object[] tmpParams = (object[])pDataIN;

            object[] tmpOut;
            int result = com.EjecutarSQL(tmpParams, out tmpOut, out pStError);
            pDataOUT = tmpOut;
            return result;

         }
         catch (System.TimeoutException ex)
         {
            // A timeout rebuilds the channel for the next call but throws the inactivity message
            // instead of retrying.
            InicializaServer();
            throw new COMException(ex.GetType().FullName + "  " + Message);
         }
         catch (Exception ex)
         {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
         }
      }
      #endregion
      /// <summary>
      /// Rebuilds the channel from the stored server and port, then logs in again with the stored
      /// payload. A login result of 1 throws g_Txterror; any other result returns normally so the
      /// caller can go on to its retry.
      /// </summary>
      private void InicializaServer()
      {
         Set_Appserver(g_servidor, g_puerto);
         if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
         {
            throw new COMException(g_Txterror);
         }
      }

      public void Set_Appserver(string pStServidor, string pStPuerto)
      {
         g_servidor = pStServidor;
         g_puerto = pStPuerto;

         
         // ServiceWrapper receives the server and port, and its Channel becomes the proxy that
         // every other method calls.
         com = new KactusDiscovery.ServiceWrapper<KNmRTPROBD.ServiceReference.IAppServerService>(pStServidor, pStPuerto).Channel;
      }

      private void OnChannelFaulted(object sender, EventArgs e)
      {
      }

      public void Dispose()
      {
         if (com != null)
         {
            // A faulted WCF channel has to be aborted because Close on it throws, while a healthy
            // channel is closed gracefully.
            if (((IClientChannel)com).State == CommunicationState.Faulted)
            {
               ((IClientChannel)com).Abort();                                        //Metodo para abortar el canal de comunicación WCF
            }
            else
            {
               ((IClientChannel)com).Close();                                        //Metodo para cerrar el canal de comunicación WCF
            }
         }
      }
   }
}
