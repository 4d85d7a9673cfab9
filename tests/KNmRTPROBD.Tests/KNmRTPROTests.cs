/*
 * Drives KNmRTPRO the way a COM client would, against the in-memory stub server. xUnit builds a
 * new class instance for each test, so each test gets its own host on a free loopback port: the
 * constructor opens it and Dispose aborts it. Most tests log in through Conectar, call one group
 * of Midas or Kactus methods, and check what the stub echoed or stored. The stub keeps its
 * providers in static memory for the whole process, and each test writes to provider names no
 * other test uses. Server faults are expected to reach the caller as COMException carrying the
 * fault text, and the session-loss tests abort the host, reopen it or leave it down, and check
 * what the clients see.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmRTPROBD.Tests
{
   //Cada prueba entra como el cliente COM: new KNmRTPRO(), Set_Appserver, ProgramLogin y luego el trabajo
   public class KNmRTPROTests : IDisposable
   {
      private const string Usuario = "kactus";
      private const string Clave = "secreto";
      /// <summary>
      /// Chosen once per test; tests that abort and reopen the host reuse this port so that
      /// already-connected clients reach the new host.
      /// </summary>
      private int g_puerto = PuertoLibre();
      private ServiceHost g_host;                                //El servidor sustituto de cada prueba

      public KNmRTPROTests()
      {
         g_host = ServidorAplicaciones.Abrir(g_puerto, Usuario, Clave);
      }

      public void Dispose()
      {
         // Abort drops open sessions at once instead of waiting for them to close, as Close would.
         g_host.Abort();
      }

      private static int PuertoLibre()
      {
         // Port 0 lets the operating system pick a free loopback port; the listener stops right
         // away so that the stub host can bind it.
         TcpListener oyente = new TcpListener(IPAddress.Loopback, 0);
         oyente.Start();
         int puerto = ((IPEndPoint)oyente.LocalEndpoint).Port;
         oyente.Stop();
         return puerto;
      }

      private KNmRTPRO Conectar()
      {
         KNmRTPRO servidor = new KNmRTPRO();
         servidor.Set_Appserver("localhost", g_puerto.ToString());
         object datosSalida;
         string txtError;
         // Every test that connects through here fails at once if the login is not accepted
         // (result 0).
         Assert.Equal(0, servidor.ProgramLogin(new object[] { Usuario, Clave }, out datosSalida, out txtError));
         return servidor;
      }

      private static object[] Leer(KNmRTPRO pServidor, string pProveedor, out int pRecsOut)
      {
         // Params starts as DBNull.Value, the COM Null variant.
         object parametros = DBNull.Value;
         object ownerData = null;
         // A count of -1 returns every row; for a provider with no rows the stub raises a fault
         // instead, which the fault test relies on.
         return (object[])pServidor.AS_GetRecords(pProveedor, -1, out pRecsOut, 0, null, ref parametros, ref ownerData);
      }

      [Fact]
      public void ProgramLogin_AceptaUsuarioYClaveYRechazaOtraClave()
      {
         KNmRTPRO servidor = new KNmRTPRO();
         servidor.Set_Appserver("localhost", g_puerto.ToString());
         object datosSalida;
         string txtError;
         Assert.Equal(0, servidor.ProgramLogin(new object[] { Usuario, Clave }, out datosSalida, out txtError));
         // On success the stub returns the user as the only item of the output data.
         Assert.Equal(new object[] { Usuario }, (object[])datosSalida);
         Assert.Equal("", txtError);

         KNmRTPRO otro = new KNmRTPRO();
         otro.Set_Appserver("localhost", g_puerto.ToString());
         // A second object logs in with the wrong password and gets 1 plus the stub's rejection
         // text.
         Assert.Equal(1, otro.ProgramLogin(new object[] { Usuario, "mala" }, out datosSalida, out txtError));
         Assert.Equal("Usuario o clave no validos", txtError);
      }

      [Fact]
      public void ApplyUpdatesYGetRecords_EscribenYLeenFilas()
      {
         KNmRTPRO servidor = Conectar();
         int errores;
         object ownerData = null;
         // The stub returns null here, and the test expects it to reach the caller as
         // DBNull.Value.
         Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("REGISTROS", new object[] { 1, "Ana" }, 0, out errores, ref ownerData));
         Assert.Equal(0, errores);
         servidor.AS_ApplyUpdates("REGISTROS", new object[] { 2, "Luis" }, 0, out errores, ref ownerData);

         int recsOut;
         object parametros = DBNull.Value;
         object[] filas = (object[])servidor.AS_GetRecords("REGISTROS", -1, out recsOut, 0, null, ref parametros, ref ownerData);
         Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, filas);
         Assert.Equal(2, recsOut);
         // Params went out as DBNull.Value and is expected back as an empty string after the
         // by-ref round trip.
         Assert.Equal("", parametros);
      }

      [Fact]
      public void GetProviderNamesYGetParams_DescribenLosProveedores()
      {
         KNmRTPRO servidor = Conectar();
         int errores;
         object ownerData = null;
         servidor.AS_ApplyUpdates("METADATOS", "fila", 0, out errores, ref ownerData);
         Assert.Contains("METADATOS", ((string)servidor.AS_GetProviderNames()).Split(','));
         // The stub's AS_GetParams returns the provider's row count: one ApplyUpdates gives 1.
         Assert.Equal(1, servidor.AS_GetParams("METADATOS", ref ownerData));
      }

      [Fact]
      public void DataRequestYRowRequest_LleganAlServidor()
      {
         KNmRTPRO servidor = Conectar();
         // The stub returns the provider name followed by the items of Data; DBNull.Value is
         // expected to arrive as the one-item array {""}, so the result is {"DATOS", ""}.
         Assert.Equal(new object[] { "DATOS", "" }, (object[])servidor.AS_DataRequest("DATOS", DBNull.Value));

         int errores;
         object ownerData = null;
         servidor.AS_ApplyUpdates("FILAS", "primera", 0, out errores, ref ownerData);
         servidor.AS_ApplyUpdates("FILAS", "segunda", 0, out errores, ref ownerData);
         // Row indexes are zero-based in the stub, so index 1 picks the second row written.
         Assert.Equal("segunda", servidor.AS_RowRequest("FILAS", 1, 0, ref ownerData));
      }

      [Fact]
      public void Execute_LlevaParametrosMidasAlServidor()
      {
         KNmRTPRO servidor = Conectar();
         // Params is a list of name/value pairs; the stub stores only the command text, so reading
         // EJECUCION back gives that text alone.
         object parametros = new object[] { new object[] { "ID", 7 }, new object[] { "NOMBRE", "Ana" } };
         object ownerData = null;
         servidor.AS_Execute("EJECUCION", "DELETE FROM CLIENTES", ref parametros, ref ownerData);
         int recsOut;
         Assert.Equal(new object[] { "DELETE FROM CLIENTES" }, Leer(servidor, "EJECUCION", out recsOut));
      }

      [Fact]
      public void Generic_EnviaArregloODBNull()
      {
         KNmRTPRO servidor = Conectar();
         object datosSalida;
         Assert.Equal(2, servidor.Generic(new object[] { "a", 1 }, out datosSalida));
         Assert.Equal(new object[] { "a", 1 }, (object[])datosSalida);
         // DBNull.Value arrives as {""}, so Generic, which returns the item count, gives 1.
         Assert.Equal(1, servidor.Generic(DBNull.Value, out datosSalida));
         Assert.Equal(new object[] { "" }, (object[])datosSalida);
      }

      [Fact]
      public void BuscarFechaServidor_DaElRelojDelServidor()
      {
         KNmRTPRO servidor = Conectar();
         DateTime antes = DateTime.Now;
         DateTime fecha = servidor.BuscarFechaServidor();
         // A one-second margin on each side covers clock resolution and call time; client and
         // server share one machine clock.
         Assert.InRange(fecha, antes.AddSeconds(-1), DateTime.Now.AddSeconds(1));
      }

      [Fact]
      public void SalidasEmpresaYRMT_QuedanEnSusProveedores()
      {
         KNmRTPRO servidor = Conectar();
         int recsOut;
         servidor.ActualizarSalidas("NMPROG");
         Assert.Equal(new object[] { "NMPROG" }, Leer(servidor, "SALIDAS", out recsOut));
         servidor.AsignaEmpresa(new object[] { 1, "CLI", "EMP" });
         Assert.Equal(new object[] { new object[] { 1, "CLI", "EMP" } }, Leer(servidor, "EMPRESA", out recsOut));
         // GenerarRMT returns the RMT provider's row count after adding, so the first call gives
         // 1.
         Assert.Equal(1, servidor.GenerarRMT(new object[] { "RMT1", "U", "kactus" }));
         Assert.Equal(new object[] { new object[] { "RMT1", "U", "kactus" } }, Leer(servidor, "RMT", out recsOut));
      }

      [Fact]
      public void BuscarPathProgramaArregloYEjecutarSQL_Responden()
      {
         KNmRTPRO servidor = Conectar();
         object datosSalida;
         servidor.BuscarPathProgramaArreglo(new object[] { "NMPROG", "NMREP" }, "-x", "U", "kactus", out datosSalida);
         // The stub builds each path as the program name plus ".exe " plus the parameters.
         Assert.Equal(new object[] { "NMPROG.exe -x", "NMREP.exe -x" }, (object[])datosSalida);

         string txtError;
         // EjecutarSQL echoes the first two input items and stores the SQL text under the SQL
         // provider.
         Assert.Equal(0, servidor.EjecutarSQL(new object[] { "S", "SELECT 1" }, out datosSalida, out txtError));
         Assert.Equal(new object[] { "S", "SELECT 1" }, (object[])datosSalida);
         Assert.Equal("", txtError);
      }

      [Fact]
      public void FaultDelServidor_SaleComoCOMExceptionConSuMensaje()
      {
         KNmRTPRO servidor = Conectar();
         int recsOut;
         // VACIO has no rows, so the stub's fault must arrive as a COMException whose message is
         // exactly the fault text.
         COMException ex = Assert.Throws<COMException>(() => Leer(servidor, "VACIO", out recsOut));
         Assert.Equal("Proveedor no existe: VACIO", ex.Message);
      }

      [Fact]
      public void SesionPerdida_ReconectaYEntraDeNuevoOFallaConElErrorDelLogin()
      {
         KNmRTPRO lector = Conectar();
         KNmRTPRO sql = Conectar();
         KNmRTPRO escritor = Conectar();
         int errores;
         object ownerData = null;
         lector.AS_ApplyUpdates("PERDIDA", "fila", 0, out errores, ref ownerData);
         // Aborting drops all three sessions, and the host is reopened on the same port; the
         // static providers still hold "fila".
         g_host.Abort();
         g_host = ServidorAplicaciones.Abrir(g_puerto, Usuario, Clave);

         int recsOut;
         // After the restart, the read comes back with the row written before it.
         Assert.Equal(new object[] { "fila" }, Leer(lector, "PERDIDA", out recsOut));
         //Mono da TimeoutException: entra de nuevo pero no reenvia lo que el servidor pudo haber aplicado
         Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => escritor.AS_ApplyUpdates("PERDIDA", "otra", 0, out errores, ref ownerData)).Message);
         object datosSalida;
         string txtError;
         Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "S", "SELECT 2" }, out datosSalida, out txtError)).Message);
         // Reading again still gives only "fila", so the failed "otra" write was not stored on the
         // new host.
         Assert.Equal(new object[] { "fila" }, Leer(lector, "PERDIDA", out recsOut));
         // Repeating the SQL call after its failure now succeeds.
         Assert.Equal(0, sql.EjecutarSQL(new object[] { "S", "SELECT 2" }, out datosSalida, out txtError));
         Assert.Equal(new object[] { "S", "SELECT 2" }, (object[])datosSalida);

         g_host.Abort();
         // The new host expects a different password, so logging in again with the client's user
         // and password no longer matches.
         g_host = ServidorAplicaciones.Abrir(g_puerto, Usuario, "otra");
         COMException ex = Assert.Throws<COMException>(() => Leer(lector, "PERDIDA", out recsOut));
         // The login rejection text is expected to reach the caller as the COMException message.
         Assert.Equal("Usuario o clave no validos", ex.Message);
      }

      [Fact]
      public void SesionPerdida_SinReconexionAvisaElTiempoDeInactividad()
      {
         KNmRTPRO generico = Conectar();
         KNmRTPRO fecha = Conectar();
         KNmRTPRO login = Conectar();
         // The host is aborted and not reopened, so every later call hits a dead server.
         g_host.Abort();

         object datosSalida;
         Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out datosSalida)).Message);
         Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);
         string txtError;
         // Against the dead host, ProgramLogin is expected to return 0 while reporting the failure
         // through a non-empty error text.
         Assert.Equal(0, login.ProgramLogin(new object[] { Usuario, Clave }, out datosSalida, out txtError));
         Assert.NotEmpty(txtError);
      }

      [Fact]
      public void Dispose_CierraElCanal()
      {
         KNmRTPRO servidor = Conectar();
         servidor.Dispose();
         COMException ex = Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
         // After Dispose, a call must fail as a COMException whose message names
         // ObjectDisposedException.
         Assert.Contains("ObjectDisposedException", ex.Message);
      }
   }
}
