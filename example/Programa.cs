/*
 * Runs a console walk-through of the KSlCriDe client: it connects from command-line arguments or
 * their defaults, logs in, writes two rows under the Productos provider, reads them back, prints
 * the server date and sends one SQL statement, printing each answer.
 */
using System;
using KSlCriDeBD;

namespace Ejemplo
{
  public static class Programa
  {
    public static int Main(string[] args)
    {
      // Arguments are positional (address, service name, user, key), and each missing one falls
      // back to its default, so a run with no arguments uses the loopback address with an empty
      // user and key.
      string Direccion = args.Length > 0 ? args[0] : "net.tcp://127.0.0.1:8523";
      string Servicio = args.Length > 1 ? args[1] : "KSlCriDe";
      string Usuario = args.Length > 2 ? args[2] : "";
      string Clave = args.Length > 3 ? args[3] : "";
      using (KSlCriDe Servidor = new KSlCriDe())
      {
        Servidor.Set_Appserver(Direccion, Servicio);
        object Datos;
        string Error;
        int Codigo = Servidor.ProgramLogin(new object[] { Usuario, Clave }, out Datos, out Error);
        Console.WriteLine("ProgramLogin: " + Codigo + " " + Error);
        // A nonzero login code ends the program with exit code 1 before any data call is made.
        if (Codigo != 0)
          return 1;
        int Errores;
        object Propietario = "";
        // Propietario is passed by reference, so whatever comes back here is what the following
        // AS_GetRecords call sends.
        Servidor.AS_ApplyUpdates("Productos", new object[] { "1;Tornillo;250", "2;Tuerca;120" }, -1, out Errores, ref Propietario);
        Console.WriteLine("AS_ApplyUpdates: " + Errores + " errores");
        int Registros;
        object Parametros = DBNull.Value;
        // The cast assumes the records come back as an object array, like the rows written above;
        // any other shape throws InvalidCastException.
        foreach (object Fila in (object[])Servidor.AS_GetRecords("Productos", -1, out Registros, 0, null, ref Parametros, ref Propietario))
          Console.WriteLine("Fila: " + Fila);
        Console.WriteLine("BuscarFechaServidor: " + Servidor.BuscarFechaServidor());
        Codigo = Servidor.EjecutarSQL(new object[] { "UPDATE Productos SET Precio = 260 WHERE Codigo = 1" }, out Datos, out Error);
        // Datos is cast to object[] for the join, so a non-array answer throws here, and a null
        // one makes string.Join throw.
        Console.WriteLine("EjecutarSQL: " + Codigo + " " + string.Join(",", (object[])Datos) + " " + Error);
      }
      return 0;
    }
  }
}
