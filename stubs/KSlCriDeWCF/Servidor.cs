// Stand-in for the Kactus WCF application server, which can't be had here: one IKSlCriDeWCF service
// per session on net.tcp, answering from its input, with provider data kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KSlCriDeBD.ServiceReference;

namespace KSlCriDeWCF
{
  // Mono sends a FaultException's own message only with exception detail in faults.
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
  public class Servidor : IKSlCriDeWCF
  {
    public static readonly List<string> Llamadas = new List<string>();
    private static readonly Dictionary<string, object> Datos = new Dictionary<string, object>();
    private static readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();
    private bool Ingresado;
    private object Empresa;

    public static void Main(string[] args)
    {
      string Direccion = args.Length > 0 ? args[0] : "net.tcp://127.0.0.1:8523/KSlCriDe";
      Inicia(Direccion);
      Console.WriteLine("Servidor en " + Direccion);
      Thread.Sleep(Timeout.Infinite);
    }

    public static ServiceHost Inicia(string direccion)
    {
      ServiceHost Host = new ServiceHost(typeof(Servidor));
      TiposConocidos.Aplica(Host.AddServiceEndpoint(typeof(IKSlCriDeWCF), new NetTcpBinding(SecurityMode.Transport), direccion).Contract);
      Host.Open();
      return Host;
    }

    private static string Texto(object valor)
    {
      object[] Arreglo = valor as object[];
      return valor is string ? "\"" + valor + "\"" : Arreglo == null ? Convert.ToString(valor) : "{" + string.Join(",", Arreglo.Select(Texto)) + "}";
    }

    private void Registra(string nombre, params object[] argumentos)
    {
      string Linea = nombre + "(" + string.Join(", ", argumentos.Select(Texto)) + ")";
      Console.WriteLine(Linea);
      lock (Llamadas)
        Llamadas.Add(Linea);
      if (!Ingresado && nombre != "ProgramLogin")
        throw new FaultException("Debe ingresar nuevamente");
    }

    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
      Registra("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
      lock (Datos)
        Datos[ProviderName] = Delta;
      ErrorCount = 0;
      return null;
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
    {
      Registra("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
      object Valor;
      lock (Datos)
        if (!Datos.TryGetValue(ProviderName, out Valor))
          throw new FaultException("Proveedor desconocido: " + ProviderName);
      object[] Filas = Valor as object[];
      RecsOut = Filas == null ? 1 : Filas.Length;
      return Valor;
    }

    public object AS_DataRequest(string ProviderName, object[] Data)
    {
      Registra("AS_DataRequest", ProviderName, Data);
      return Data;
    }

    public object AS_GetProviderNames()
    {
      Registra("AS_GetProviderNames");
      lock (Datos)
        return string.Join(",", Datos.Keys);
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
      Registra("AS_GetParams", ProviderName, OwnerData);
      object Valor;
      lock (Parametros)
        Parametros.TryGetValue(ProviderName, out Valor);
      return Valor;
    }

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
    {
      Registra("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
      return Row;
    }

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
      Registra("AS_Execute", ProviderName, CommandText, Params, OwnerData);
      lock (Parametros)
        Parametros[ProviderName] = Params;
      Params = CommandText;
    }

    public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
      Registra("ProgramLogin", (object)pDataIN);
      pDataOUT = pDataIN;
      if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
      {
        pStError = "Usuario o clave no válidos";
        return 1;
      }
      Ingresado = true;
      pStError = "";
      return 0;
    }

    public int Generic(object[] pDataIN, out object[] pDataOUT)
    {
      Registra("Generic", (object)pDataIN);
      pDataOUT = pDataIN;
      return pDataIN.Length;
    }

    public DateTime BuscarFechaServidor()
    {
      Registra("BuscarFechaServidor");
      return DateTime.Now;
    }

    public void ActualizarSalidas(string pStCodProg)
    {
      Registra("ActualizarSalidas", pStCodProg);
    }

    public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
    {
      Registra("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
      pDataOUT = new object[] { pArrPrograma, pStParams, pStTipUsua, pStCodUsua };
    }

    public int GenerarRMT(object[] pDataIN)
    {
      Registra("GenerarRMT", (object)pDataIN);
      return pDataIN.Length;
    }

    public void AsignaEmpresa(object[] pDataIN)
    {
      Registra("AsignaEmpresa", (object)pDataIN);
      Empresa = pDataIN[0];
    }

    public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
      Registra("EjecutarSQL", (object)pDataIN);
      pDataOUT = pDataIN;
      pStError = string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) ? "Sentencia vacía" : "";
      return pStError == "" ? 0 : 1;
    }
  }
}
