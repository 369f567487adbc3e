/*
 * Exposes a COM-registered object, implementing this interface and IAppServer, that forwards each
 * call to a WCF channel of type IKSlCriDeWCF and converts arguments between COM variants and
 * object arrays. Set_Appserver must be called first, because it creates the channel and records
 * the address and service used to rebuild it. ProgramLogin keeps its input so that
 * InicializaServer can reconnect and log in again after a failure. AS_ApplyUpdates, AS_GetRecords
 * and EjecutarSQL retry once after communication or timeout failures, and AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest retry only after communication failures. The
 * remaining methods report these failures instead of retrying.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;



using Midas;
using KSlCriDeBD.ServiceReference;
namespace KSlCriDeBD
{
  [Guid("2E4F1F9E-9154-4651-B497-A538095571D2"),
    ComVisible(true),
    ProgId("KSlCriDeBD.KSlCriDe"),
    ClassInterface(ClassInterfaceType.AutoDual)]

  public class KSlCriDe : IKSlCriDe, IAppServer, IDisposable
  {
    /// <summary>
    /// Channel proxy used by every forwarding method; it is null until Set_Appserver runs, so an
    /// earlier call fails with a NullReferenceException that the general handler turns into a
    /// COMException.
    /// </summary>
    private IKSlCriDeWCF com = null;
    /// <summary>
    /// Login input remembered by ProgramLogin and replayed by InicializaServer when the channel is
    /// rebuilt.
    /// </summary>
    private object g_data_in;
    /// <summary>
    /// Receive the output and error text of the replayed login; only g_Txterror is read, as the
    /// message when that login fails.
    /// </summary>
    private object g_data_out;
    private string g_Txterror;
    /// <summary>
    /// Address and service last given to Set_Appserver, reused by InicializaServer.
    /// </summary>
    private string g_direccion;
    private string g_servicio;

    /// <summary>
    /// Sends the delta to the service; on a communication or timeout failure it rebuilds the
    /// channel, logs in again and repeats the call once. An exception from that second call leaves
    /// the method as thrown, since sibling catch clauses do not handle it.
    /// </summary>
    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
      object Valor;
      try
      {
        Valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
        // A null result is returned as DBNull.Value, which COM interop marshals as a null variant
        // rather than an empty one.
        return ((Valor == null) ? System.DBNull.Value : Valor);  
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        InicializaServer();
        Valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
        return ((Valor == null) ? System.DBNull.Value : Valor);
      }
      catch (System.TimeoutException e)
      {
        InicializaServer();
        Valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
        return ((Valor == null) ? System.DBNull.Value : Valor);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }


    /// <summary>
    /// Normalises COM arguments before forwarding: a null CommandText becomes "", and Params is
    /// always passed as an object[], with a single value wrapped, for example Params = 7 becomes
    /// {7} and DBNull becomes {""}.
    /// </summary>
    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
    {
      if (CommandText == null)
        CommandText = "";
      if (Params is System.DBNull)
        Params = "";
      Object[] Parametros;
      if (Params is Object[] && !(Params is System.DBNull))
        Parametros = (Object[])Params;
      else
      {
        Parametros = new Object[1];
        Parametros[0] = Params;
      }

      Object Valor;
      try
      {
        Valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
        // Params is reset to "" after every successful call, so the caller never receives what the
        // service wrote back into Parametros.
        Params = "";
        return Valor;
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        // Retry after reconnecting, using the normalised Parametros array built before the first
        // attempt.
        InicializaServer();
        Valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
        Params = "";
        return Valor;
      }
      catch (System.TimeoutException e)
      {
        InicializaServer();
        Valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
        Params = "";
        return Valor;
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }

    /// <summary>
    /// Data must be DBNull, which is sent as {""}, or an object[]. The cast happens before the try,
    /// so any other value raises InvalidCastException directly instead of COMException.
    /// </summary>
    public object AS_DataRequest(string ProviderName, object Data)
    {
      Object[] Parametros;
      if (!(Data is System.DBNull))
        Parametros = (Object[])Data;
      else
      {
        Parametros = new Object[1];
        Parametros[0] = "";
      }
      try
      {
        return com.AS_DataRequest(ProviderName, Parametros);
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        // Only communication failures reconnect and retry here; a timeout is reported with the
        // inactivity message instead.
        InicializaServer();
        return com.AS_DataRequest(ProviderName, Parametros);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }

    public object AS_GetProviderNames()
    {
      try
      {
        return com.AS_GetProviderNames();

      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        InicializaServer();
        return com.AS_GetProviderNames();
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
      try
      {
        return com.AS_GetParams(ProviderName, ref OwnerData);
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        InicializaServer();
        return com.AS_GetParams(ProviderName, ref OwnerData);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }
    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
    {
      try
      {
        return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        InicializaServer();
        return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }
    /// <summary>
    /// Unlike the other AS_ methods, a communication failure here is not retried but rethrown with
    /// its own message.
    /// </summary>
    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
      try
      {
        com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }
    /// <summary>
    /// Returns the service's result code. Communication and timeout failures do not throw; they
    /// return 1 with the error text, which is the value InicializaServer treats as a failed
    /// re-login.
    /// </summary>
    public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
    {
      try
      {
        // Saved before the call, so a later reconnect replays this input even if this login
        // failed.
        g_data_in = p_data_in;
        object[] Objeto = (object[])p_data_in;
        // Objeto serves as both the input array and the out target, so after the call it holds the
        // service's output.
        int Valor = com.ProgramLogin(Objeto, out Objeto, out p_txtError);
        p_data_out = Objeto;
        return Valor;
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        p_data_out = 0;
        p_txtError = e.Message;
        return 1;
      }
      catch (System.TimeoutException e)
      {
        p_data_out = 0;
        p_txtError = e.Message;
        return 1;
      }
      catch (Exception e)
      {
        throw new COMException(e.Message);
      }
    }

    /// <summary>
    /// DBNull input is sent as {""}, and any other value must be an object[]. Communication and
    /// timeout failures are both reported with the inactivity message and never retried.
    /// </summary>
    public int Generic(object pDataIN, out object pDataOUT)
    {
      Object[] Parametros;
      if (pDataIN is System.DBNull)
      {
        Parametros = new Object[1];
        Parametros[0] = "";
      }
      else
        Parametros = (Object[])pDataIN;

      try
      {
        Object[] Objeto;
        int Valor = com.Generic(Parametros, out Objeto);
        pDataOUT = Objeto;

        return Valor;
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        throw new COMException(e.GetType().FullName + MensajeInactividad);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + e.Message);
      }
    }
    /// <summary>
    /// This method and the ones after it through AsignaEmpresa never retry; they separate the
    /// exception type name from the message with two spaces.
    /// </summary>
    public DateTime BuscarFechaServidor()
    {
      try
      {
        return com.BuscarFechaServidor();
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + "  " + e.Message);
      }
    }

    public void ActualizarSalidas(string pStCodProg)
    {
      try
      {
        com.ActualizarSalidas(pStCodProg);
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + "  " + e.Message);
      }
    }

    public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
    {
      try
      {
        // The cast is inside the try, so a non-array argument surfaces as a COMException prefixed
        // with the InvalidCastException type name.
        object[] Objeto = (object[])pArrPrograma;
        object[] Objeto2;
        com.BuscarPathProgramaArreglo(Objeto, pStParams, pStTipUsua, pStCodUsua, out Objeto2);
        pDataOUT = Objeto2;
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + "  " + e.Message);
      }
    }

    public int GenerarRMT(object pDataIN)
    {
      try
      {
        object[] Objeto = (object[])pDataIN;
        return com.GenerarRMT(Objeto);
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + "  " + e.Message);
      }
    }

    public void AsignaEmpresa(object pDataIN)
    {
      try
      {
        object[] Objeto = (object[])pDataIN;
        com.AsignaEmpresa(Objeto);
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (System.TimeoutException e)
      {
        throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + "  " + e.Message);
      }
    }

    /// <summary>
    /// Like AS_ApplyUpdates, this reconnects and repeats the call once on a communication or
    /// timeout failure. The input is cast again in each catch because the first cast's local is out
    /// of scope there.
    /// </summary>
    public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
    {
      try
      {
        object[] Objeto = (object[])pDataIN;
        object[] Objeto2;
        int Valor = com.EjecutarSQL(Objeto, out Objeto2, out pStError);
        pDataOUT = Objeto2;
        return Valor;
      }
      catch (System.ServiceModel.FaultException e)
      {
        throw new COMException(e.Message);
      }
      catch (System.ServiceModel.CommunicationException e)
      {
        InicializaServer();
        object[] Objeto = (object[])pDataIN;
        object[] Objeto2;
        int Valor = com.EjecutarSQL(Objeto, out Objeto2, out pStError);
        pDataOUT = Objeto2;
        return Valor;
      }
      catch (System.TimeoutException e)
      {
        InicializaServer();
        object[] Objeto = (object[])pDataIN;
        object[] Objeto2;
        int Valor = com.EjecutarSQL(Objeto, out Objeto2, out pStError);
        pDataOUT = Objeto2;
        return Valor;
      }
      catch (Exception e)
      {
        throw new COMException(e.GetType().FullName + "  " + e.Message);
      }
    }

    /// <summary>
    /// Appended after the exception type name when a communication or timeout failure is reported
    /// instead of retried; it tells the user the inactivity time was exceeded and asks them to sign
    /// in again.
    /// </summary>
    private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";



    /// <summary>
    /// Leaves the channel null; COM clients create the object through the ProgId and must then call
    /// Set_Appserver.
    /// </summary>
    public KSlCriDe()
    {
    }

    /// <summary>
    /// Rebuilds the channel from the saved address and service, then replays the saved login on it.
    /// The order matters because the login has to travel over the new channel.
    /// </summary>
    private void InicializaServer()
    {
      this.Set_Appserver(g_direccion, g_servicio);
      // A return of 1, which ProgramLogin gives on a communication or timeout failure, ends the
      // recovery with a COMException carrying the error text, so the caller's retry never runs.
      if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
        throw new COMException(g_Txterror);
    }

    /// <summary>
    /// Records the address and service for later reconnects and replaces com with a new channel
    /// taken from the wrapper built from the same two arguments.
    /// </summary>
    public void Set_Appserver(string direccion, string servicio)
    {
      g_direccion = direccion;
      g_servicio = servicio;
      com = new KactusDiscovery.ServiceWrapper<IKSlCriDeWCF>(direccion, servicio).Channel;
    }

    private void OnChannelFaulted(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// A faulted channel is aborted because Close on a faulted WCF channel throws; otherwise Close
    /// shuts the channel down normally. The casts rely on com being a channel proxy that implements
    /// IClientChannel.
    /// </summary>
    public void Dispose()
    {
      if (com != null)
      {
        if (((IClientChannel)com).State == CommunicationState.Faulted)
          ((IClientChannel)com).Abort();
        else
          ((IClientChannel)com).Close();
      }
    }
  }
}
