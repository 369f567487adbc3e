/*
 * Runs the KSlCriDe client against the in-process Servidor host, started for each test on a
 * loopback port chosen by the OS. Each test builds a client, usually logs in, makes calls and
 * checks either the answers or the last call the server logged. Servidor.Llamadas and the server's
 * stored provider data are static, so they outlive host restarts and carry over between tests.
 * Reinicia aborts the host and reopens it at the same address to drop every session, and Atrapa
 * turns a thrown exception into "TypeName: message" for comparison.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KSlCriDeBD;
using KSlCriDeWCF;
using Xunit;

namespace KSlCriDeBD.Tests
{
  public class KSlCriDeTests : IDisposable
  {
    private readonly string Direccion;
    private ServiceHost Host;

    public KSlCriDeTests()
    {
      TcpListener Puerto = new TcpListener(IPAddress.Loopback, 0);
      Puerto.Start();
      Direccion = "net.tcp://127.0.0.1:" + ((IPEndPoint)Puerto.LocalEndpoint).Port;
      Puerto.Stop();
      Host = Servidor.Inicia(Direccion + "/KSlCriDe");
    }

    public void Dispose()
    {
      // Abort tears the host down at once instead of waiting for open sessions to close.
      Host.Abort();
    }

    private KSlCriDe Cliente()
    {
      KSlCriDe Cliente = new KSlCriDe();
      // Address and service name are passed separately; the host is opened at their slash-joined
      // form, Direccion + "/KSlCriDe".
      Cliente.Set_Appserver(Direccion, "KSlCriDe");
      return Cliente;
    }

    private KSlCriDe Ingresa(string usuario = "ana")
    {
      KSlCriDe Cliente = this.Cliente();
      object Datos;
      string Error;
      // The login result is discarded, so Ingresa("") returns a client whose login the stub
      // refused because the user is empty.
      Cliente.ProgramLogin(new object[] { usuario, "clave" }, out Datos, out Error);
      return Cliente;
    }

    private void Reinicia()
    {
      Host.Abort();
      Host = Servidor.Inicia(Direccion + "/KSlCriDe");
    }

    private static string Ultima()
    {
      // The lock is on the same list the server locks while adding, and the method throws
      // ArgumentOutOfRangeException if nothing has been logged yet.
      lock (Servidor.Llamadas)
        return Servidor.Llamadas[Servidor.Llamadas.Count - 1];
    }

    [Fact]
    public void Set_AppserverOpensChannelToServiceAtAddress()
    {
      using (KSlCriDe Cliente = Ingresa())
        Assert.Equal("ProgramLogin({\"ana\",\"clave\"})", Ultima());
    }

    [Fact]
    public void ProgramLoginAnswersServerCodeDataAndText()
    {
      using (KSlCriDe Cliente = this.Cliente())
      {
        object Datos;
        string Error;
        Assert.Equal(0, Cliente.ProgramLogin(new object[] { "ana", "clave" }, out Datos, out Error));
        Assert.Equal(new object[] { "ana", "clave" }, Datos);
        Assert.Equal("", Error);
        // An empty first element makes the stub answer code 1 with its invalid-user text.
        Assert.Equal(1, Cliente.ProgramLogin(new object[] { "", "clave" }, out Datos, out Error));
        Assert.Equal("Usuario o clave no válidos", Error);
        // With the host gone the call cannot reach a server, and the test expects code 1, Datos
        // equal to 0 and some error text rather than an exception.
        Host.Abort();
        Assert.Equal(1, Cliente.ProgramLogin(new object[] { "ana", "clave" }, out Datos, out Error));
        Assert.Equal(0, Datos);
        Assert.NotEmpty(Error);
      }
    }

    [Fact]
    public void AS_ApplyUpdatesAnswersNullAsDBNull()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        int Cuenta;
        object Propietario = "dueño";
        // The stub's AS_ApplyUpdates returns null, which the test expects to reach the caller as
        // DBNull.Value, with OwnerData unchanged.
        Assert.Equal(DBNull.Value, Cliente.AS_ApplyUpdates("Productos", new object[] { "1;Tornillo", "2;Tuerca" }, -1, out Cuenta, ref Propietario));
        Assert.Equal(0, Cuenta);
        Assert.Equal("dueño", Propietario);
        Assert.Equal("AS_ApplyUpdates(\"Productos\", {\"1;Tornillo\",\"2;Tuerca\"}, -1, \"dueño\")", Ultima());
      }
    }

    [Fact]
    public void AS_GetRecordsReadsProviderData()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        int Cuenta;
        object Propietario = "dueño";
        object Parametros = DBNull.Value;
        Cliente.AS_ApplyUpdates("Productos", new object[] { "1;Tornillo", "2;Tuerca" }, -1, out Cuenta, ref Propietario);
        // The count of 2 is the length of the stored row array. The logged line shows that a null
        // CommandText reached the server as "" and DBNull.Value params as {""}, and Parametros is
        // expected to come back as "".
        Assert.Equal(new object[] { "1;Tornillo", "2;Tuerca" }, Cliente.AS_GetRecords("Productos", -1, out Cuenta, 0, null, ref Parametros, ref Propietario));
        Assert.Equal(2, Cuenta);
        Assert.Equal("", Parametros);
        Assert.Equal("AS_GetRecords(\"Productos\", -1, 0, \"\", {\"\"}, \"dueño\")", Ultima());
        // A single value is expected to arrive wrapped as {7}, while an array arrives as it is.
        Parametros = 7;
        Cliente.AS_GetRecords("Productos", -1, out Cuenta, 0, "", ref Parametros, ref Propietario);
        Assert.Equal("AS_GetRecords(\"Productos\", -1, 0, \"\", {7}, \"dueño\")", Ultima());
        Parametros = new object[] { 7, "x" };
        Cliente.AS_GetRecords("Productos", -1, out Cuenta, 0, "", ref Parametros, ref Propietario);
        Assert.Equal("AS_GetRecords(\"Productos\", -1, 0, \"\", {7,\"x\"}, \"dueño\")", Ultima());
      }
    }

    [Fact]
    public void AS_GetProviderNamesListsProviders()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        int Cuenta;
        object Propietario = "";
        Cliente.AS_ApplyUpdates("Clientes", new object[] { "1" }, -1, out Cuenta, ref Propietario);
        Cliente.AS_ApplyUpdates("Proveedores", new object[] { "2" }, -1, out Cuenta, ref Propietario);
        // Names come back as one comma-joined string, and Contains is used because the static
        // provider data may hold providers left by other tests.
        string[] Nombres = ((string)Cliente.AS_GetProviderNames()).Split(',');
        Assert.Contains("Clientes", Nombres);
        Assert.Contains("Proveedores", Nombres);
      }
    }

    [Fact]
    public void AS_GetParamsAnswersProviderParams()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        object Parametros = new object[] { 1, "a" };
        object Propietario = "dueño";
        // AS_Execute stores the params under the provider name, which is what AS_GetParams then
        // returns.
        Cliente.AS_Execute("Pedidos", "DELETE", ref Parametros, ref Propietario);
        Assert.Equal(new object[] { 1, "a" }, Cliente.AS_GetParams("Pedidos", ref Propietario));
        Assert.Equal("dueño", Propietario);
      }
    }

    [Fact]
    public void AS_DataRequestAnswersServerData()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        Assert.Equal(new object[] { 1, "a" }, Cliente.AS_DataRequest("Productos", new object[] { 1, "a" }));
        // DBNull.Value sent as Data is expected to come back as {""}, the same conversion seen for
        // params above.
        Assert.Equal(new object[] { "" }, Cliente.AS_DataRequest("Productos", DBNull.Value));
      }
    }

    [Fact]
    public void AS_RowRequestAnswersServerData()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        object Propietario = "dueño";
        Assert.Equal(new object[] { 1, "a" }, Cliente.AS_RowRequest("Productos", new object[] { 1, "a" }, 1, ref Propietario));
        Assert.Equal("dueño", Propietario);
      }
    }

    [Fact]
    public void AS_ExecuteAnswersParamsAndOwnerData()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        object Parametros = new object[] { 1, "a" };
        object Propietario = "dueño";
        Cliente.AS_Execute("Pedidos", "DELETE", ref Parametros, ref Propietario);
        // The stub overwrites Params with the command text, so the ref argument returns as
        // "DELETE".
        Assert.Equal("DELETE", Parametros);
        Assert.Equal("dueño", Propietario);
      }
    }

    [Fact]
    public void GenericAnswersServerData()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        object Datos;
        Assert.Equal(2, Cliente.Generic(new object[] { "a", 1 }, out Datos));
        Assert.Equal(new object[] { "a", 1 }, Datos);
        // DBNull.Value reaches the server as {""}, so the stub's length-based code is 1 and the
        // echoed data is {""}.
        Assert.Equal(1, Cliente.Generic(DBNull.Value, out Datos));
        Assert.Equal(new object[] { "" }, Datos);
      }
    }

    [Fact]
    public void BuscarFechaServidorAnswersServerDate()
    {
      using (KSlCriDe Cliente = Ingresa())
        Assert.InRange(Cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasReachesServer()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        Cliente.ActualizarSalidas("NOMINA");
        Assert.Equal("ActualizarSalidas(\"NOMINA\")", Ultima());
      }
    }

    [Fact]
    public void BuscarPathProgramaArregloAnswersServerData()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        object Datos;
        Cliente.BuscarPathProgramaArreglo(new object[] { "NOMINA", "RRHH" }, "p", "A", "ana", out Datos);
        // The stub echoes its four inputs in order, nested array included.
        Assert.Equal(new object[] { new object[] { "NOMINA", "RRHH" }, "p", "A", "ana" }, Datos);
      }
    }

    [Fact]
    public void GenerarRMTAnswersServerCode()
    {
      using (KSlCriDe Cliente = Ingresa())
        Assert.Equal(3, Cliente.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void AsignaEmpresaReachesServer()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        Cliente.AsignaEmpresa(new object[] { "EMP01", "x" });
        Assert.Equal("AsignaEmpresa({\"EMP01\",\"x\"})", Ultima());
      }
    }

    [Fact]
    public void EjecutarSQLAnswersCodeDataAndText()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        object Datos;
        string Error;
        // The stub returns code 0 and echoes the input when the first element is non-empty, and
        // code 1 with "Sentencia vacía" when it is empty.
        Assert.Equal(0, Cliente.EjecutarSQL(new object[] { "UPDATE T SET A = 1", 5 }, out Datos, out Error));
        Assert.Equal(new object[] { "UPDATE T SET A = 1", 5 }, Datos);
        Assert.Equal("", Error);
        Assert.Equal(1, Cliente.EjecutarSQL(new object[] { "" }, out Datos, out Error));
        Assert.Equal("Sentencia vacía", Error);
      }
    }

    [Fact]
    public void RetryingCallsLogInAgainAfterLostConnection()
    {
      using (KSlCriDe Cliente = Ingresa())
      using (KSlCriDe Rechazado = Ingresa(""))
      {
        int Cuenta;
        object Propietario = "";
        object Parametros = DBNull.Value;
        // The rows go into the server's static store, so they are still there after the restart
        // below.
        Cliente.AS_ApplyUpdates("Productos", new object[] { "1;Tornillo" }, -1, out Cuenta, ref Propietario);
        // The new host has no logged-in session, and the stub faults on any call before
        // ProgramLogin, so the successful read below shows that the client logged in again before
        // repeating the call.
        Reinicia();
        Assert.Equal(new object[] { "1;Tornillo" }, Cliente.AS_GetRecords("Productos", -1, out Cuenta, 0, "", ref Parametros, ref Propietario));
        Reinicia();
        object Datos;
        string Error;
        Assert.Equal(0, Cliente.EjecutarSQL(new object[] { "SELECT 1" }, out Datos, out Error));
        Assert.Equal(new object[] { "SELECT 1" }, Datos);
        // The expected text is the login error, not the stub's "Debe ingresar nuevamente" fault,
        // so the refused client also tried to log in again and failed.
        Assert.Equal("COMException: Usuario o clave no válidos", Atrapa(() => Rechazado.EjecutarSQL(new object[] { "SELECT 1" }, out Datos, out Error)));
      }
    }

    [Fact]
    public void CallWithoutRetryAnswersInactivityMessage()
    {
      using (KSlCriDe Cliente = Ingresa())
      {
        Reinicia();
        object Datos;
        // Unlike the calls above, Generic is expected to fail with text ending in the inactivity
        // message after the restart instead of logging in again.
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Atrapa(() => Cliente.Generic(new object[] { 1 }, out Datos)));
      }
    }

    [Fact]
    public void ServerFaultsReachCallerAsCOMException()
    {
      using (KSlCriDe Cliente = this.Cliente())
        Assert.Equal("COMException: Debe ingresar nuevamente", Atrapa(() => Cliente.BuscarFechaServidor()));
      using (KSlCriDe Cliente = Ingresa())
      {
        int Cuenta;
        object Propietario = "";
        object Parametros = "";
        // An unknown provider makes the stub fault with the provider's name in the text.
        Assert.Equal("COMException: Proveedor desconocido: Nadie", Atrapa(() => Cliente.AS_GetRecords("Nadie", -1, out Cuenta, 0, "", ref Parametros, ref Propietario)));
      }
    }

    [Fact]
    public void DisposeClosesChannel()
    {
      KSlCriDe Cliente = Ingresa();
      Cliente.Dispose();
      // After Dispose, any call is expected to fail with a COMException.
      Assert.StartsWith("COMException", Atrapa(() => Cliente.BuscarFechaServidor()));
    }

    /// <summary>
    /// Returns empty text when the call succeeds, so an equality check against an error text fails
    /// there too; otherwise it returns the exception's type name and message.
    /// </summary>
    private static string Atrapa(Action llamada)
    {
      try
      {
        llamada();
        return "";
      }
      catch (Exception e)
      {
        return e.GetType().Name + ": " + e.Message;
      }
    }
  }
}
