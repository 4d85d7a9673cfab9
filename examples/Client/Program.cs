// Plays the Delphi (Midas) program that creates KNmRTPROBD.KNmRTPRO over COM: Client.exe HOST PORT USER PASSWORD
using System;
using KNmRTPROBD;

namespace Client
{
   public class Program
   {
      public static void Main(string[] args)
      {
         KNmRTPRO servidor = new KNmRTPRO();
         // Host and port come from the command line, and every later call goes to the application
         // server they name.
         servidor.Set_Appserver(args[0], args[1]);

         object datosSalida;
         string txtError;
         // User and password travel as a two-item array; a result of 1 is a rejected login, which
         // ends the program.
         int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out txtError);
         Console.WriteLine("ProgramLogin: " + resultado + " datos: " + string.Join(", ", (object[])datosSalida) + " error: " + txtError);
         if (resultado == 1)
            return;

         int errores;
         object ownerData = null;
         // Each call sends one delta to the CLIENTES provider; the stub server keeps each delta as
         // one row.
         servidor.AS_ApplyUpdates("CLIENTES", new object[] { 1, "Ana" }, 0, out errores, ref ownerData);
         servidor.AS_ApplyUpdates("CLIENTES", new object[] { 2, "Luis" }, 0, out errores, ref ownerData);

         int recsOut;
         object parametros = DBNull.Value;
         // A count of -1 asks for all rows, and each row comes back as its own object array.
         object[] filas = (object[])servidor.AS_GetRecords("CLIENTES", -1, out recsOut, 0, null, ref parametros, ref ownerData);
         foreach (object[] fila in filas)
            Console.WriteLine("Fila: " + string.Join(", ", fila));
         Console.WriteLine("RecsOut: " + recsOut);

         Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
         servidor.Dispose();
      }
   }
}
