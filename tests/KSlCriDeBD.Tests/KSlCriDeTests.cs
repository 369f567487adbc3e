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
      Host.Abort();
    }

    private KSlCriDe Cliente()
    {
      KSlCriDe Cliente = new KSlCriDe();
      Cliente.Set_Appserver(Direccion, "KSlCriDe");
      return Cliente;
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
        Assert.Equal(1, Cliente.ProgramLogin(new object[] { "", "clave" }, out Datos, out Error));
        Assert.Equal("Usuario o clave no válidos", Error);
      }
    }
  }
}
