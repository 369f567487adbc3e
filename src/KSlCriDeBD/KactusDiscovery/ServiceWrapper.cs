/*
 * Builds a WCF client channel for any contract type over net.tcp with transport security. It also
 * replaces the data-contract serializer behavior on every operation of that contract with one that
 * adds the operation's own known types. The replacement is done on the endpoint's contract before
 * CreateChannel, which opens the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
  public class ServiceWrapper<T>
  {
    public T Channel { get; private set; }

    public ServiceWrapper(string direccion, string servicio)
    {
      ChannelFactory<T> Fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(direccion + "/" + servicio));
      TiposConocidos.Aplica(Fabrica.Endpoint.Contract);
      Channel = Fabrica.CreateChannel();
    }
  }

  // Mono's WCF leaves an operation's [ServiceKnownType] out of the serializer of synchronous operations.
  public class TiposConocidos : DataContractSerializerOperationBehavior
  {
    private OperationDescription Operacion;

    public TiposConocidos(OperationDescription operacion) : base(operacion)
    {
      Operacion = operacion;
    }

    public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
    {
      // The serializer gets the known types it is handed plus those declared on the operation, and
      // Union drops any duplicates.
      return new DataContractSerializer(type, name, ns, knownTypes.Union(Operacion.KnownTypes));
    }

    public static void Aplica(ContractDescription contrato)
    {
      foreach (OperationDescription Operacion in contrato.Operations)
      {
        // The default behavior is removed first, so each operation ends up with a single
        // serializer behavior, the derived one.
        Operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
        Operacion.Behaviors.Add(new TiposConocidos(Operacion));
      }
    }
  }
}
