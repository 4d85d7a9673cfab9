// Stand-in for the Kactus application server: serves the library's own contract (IAppServerService) over
// net.tcp and answers each call from what it holds in memory: named lists of rows ("providers"), shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KNmRTPROBD.ServiceReference;

namespace AppServer
{
   [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
   public class ServidorAplicaciones : IAppServerService
   {
      private static Dictionary<string, List<object>> g_proveedores = new Dictionary<string, List<object>>();
      private static string g_usuario;
      private static string g_clave;
      private bool g_sesion;                                     //La sesion inicio con ProgramLogin

      public static ServiceHost Abrir(int pPuerto, string pUsuario, string pClave)
      {
         g_usuario = pUsuario;
         g_clave = pClave;
         ServiceHost host = new ServiceHost(typeof(ServidorAplicaciones));
         ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(), "net.tcp://localhost:" + pPuerto + "/KNmRTPROWCF");
         TiposConocidosBehavior.Aplicar(endpoint);
         host.Open();
         return host;
      }

      public static void Main(string[] args)
      {
         Abrir(int.Parse(args[0]), args[1], args[2]);
         Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/KNmRTPROWCF");
         Thread.Sleep(Timeout.Infinite);
      }

      #region Apoyo

      private static string Texto(object pValor)
      {
         object[] arreglo = pValor as object[];
         if (arreglo != null)
            return "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
         return (pValor == null) ? "null" : pValor.ToString();
      }

      private static void Imprimir(string pOperacion, params object[] pArgs)
      {
         Console.WriteLine(pOperacion + "(" + string.Join(", ", pArgs.Select(Texto)) + ")");
      }

      private void Recibir(string pOperacion, params object[] pArgs)
      {
         Imprimir(pOperacion, pArgs);
         if (!g_sesion)
            throw new FaultException("Sesion no iniciada");
      }

      private static int Agregar(string pProveedor, object pFila)
      {
         lock (g_proveedores)
         {
            if (!g_proveedores.ContainsKey(pProveedor))
               g_proveedores[pProveedor] = new List<object>();
            g_proveedores[pProveedor].Add(pFila);
            return g_proveedores[pProveedor].Count;
         }
      }

      private static object[] Filas(string pProveedor)
      {
         lock (g_proveedores)
         {
            return g_proveedores.ContainsKey(pProveedor) ? g_proveedores[pProveedor].ToArray() : new object[0];
         }
      }

      #endregion

      #region Metodos Appserver

      public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
      {
         Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
         Agregar(ProviderName, Delta);
         ErrorCount = 0;
         return null;
      }

      public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
      {
         Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
         object[] filas = Filas(ProviderName);
         if (filas.Length == 0)
            throw new FaultException("Proveedor no existe: " + ProviderName);
         if (Count >= 0)
            filas = filas.Take(Count).ToArray();
         RecsOut = filas.Length;
         return filas;
      }

      public object AS_DataRequest(string ProviderName, object[] Data)
      {
         Recibir("AS_DataRequest", ProviderName, Data);
         return new object[] { ProviderName }.Concat(Data).ToArray();
      }

      public object AS_GetProviderNames()
      {
         Recibir("AS_GetProviderNames");
         lock (g_proveedores)
         {
            return string.Join(",", g_proveedores.Keys);
         }
      }

      public object AS_GetParams(string ProviderName, ref object OwnerData)
      {
         Recibir("AS_GetParams", ProviderName, OwnerData);
         return Filas(ProviderName).Length;
      }

      public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
      {
         Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
         return Filas(ProviderName)[Convert.ToInt32(Row)];
      }

      public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
      {
         Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
         Agregar(ProviderName, CommandText);
      }

      #endregion

      #region Funciones Kactus

      public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
      {
         Imprimir("ProgramLogin", pDataIN);
         g_sesion = Equals(pDataIN[0], g_usuario) && Equals(pDataIN[1], g_clave);
         pDataOUT = g_sesion ? new object[] { pDataIN[0] } : new object[0];
         pStError = g_sesion ? "" : "Usuario o clave no validos";
         return g_sesion ? 0 : 1;
      }

      public int Generic(object[] pDataIN, out object[] pDataOUT)
      {
         Recibir("Generic", pDataIN);
         pDataOUT = pDataIN;
         return pDataIN.Length;
      }

      public DateTime BuscarFechaServidor()
      {
         Recibir("BuscarFechaServidor");
         return DateTime.Now;
      }

      public void ActualizarSalidas(string pStCodProg)
      {
         Recibir("ActualizarSalidas", pStCodProg);
         Agregar("SALIDAS", pStCodProg);
      }

      public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
      {
         Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
         pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
      }

      public int GenerarRMT(object[] pDataIN)
      {
         Recibir("GenerarRMT", pDataIN);
         return Agregar("RMT", pDataIN);
      }

      public void AsignaEmpresa(object[] pDataIN)
      {
         Recibir("AsignaEmpresa", pDataIN);
         Agregar("EMPRESA", pDataIN);
      }

      public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
      {
         Recibir("EjecutarSQL", pDataIN);
         Agregar("SQL", pDataIN[1]);
         pDataOUT = new object[] { pDataIN[0], pDataIN[1] };
         pStError = "";
         return 0;
      }

      #endregion
   }
}
