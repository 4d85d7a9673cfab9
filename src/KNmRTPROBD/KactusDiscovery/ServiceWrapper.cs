/*
 * Opens a WCF net.tcp channel of contract T to host:port under /KNmRTPROWCF, first replacing each
 * operation's data contract serializer behavior with TiposConocidosBehavior. That behavior builds
 * every serializer from the known types declared on its own operation, not from the list WCF
 * passes in. Aplicar runs before CreateChannel so that the channel is built from the swapped
 * behaviors. The stub server applies the same swap to its endpoint.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
   public class ServiceWrapper<T>
   {
      public T Channel { get; private set; }                     //Canal de comunicación con el servidor de aplicaciones

      public ServiceWrapper(string pStServidor, string pStPuerto)
      {
         ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(), "net.tcp://" + pStServidor + ":" + pStPuerto + "/KNmRTPROWCF");
         TiposConocidosBehavior.Aplicar(fabrica.Endpoint);
         Channel = fabrica.CreateChannel();
      }
   }

   //Serializa cada operación con sus propios KnownTypes (Mono solo los lee en las operaciones asíncronas)
   public class TiposConocidosBehavior : DataContractSerializerOperationBehavior
   {
      /// <summary>
      /// Kept so that CreateSerializer can read this operation's known types on each call.
      /// </summary>
      private OperationDescription g_operacion;

      public TiposConocidosBehavior(OperationDescription pOperacion) : base(pOperacion)
      {
         g_operacion = pOperacion;
      }

      public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
      {
         return base.CreateSerializer(type, name, ns, g_operacion.KnownTypes);
      }

      public static void Aplicar(ServiceEndpoint pEndpoint)
      {
         foreach (OperationDescription operacion in pEndpoint.Contract.Operations)
         {
            operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
            operacion.Behaviors.Add(new TiposConocidosBehavior(operacion));
         }
      }
   }
}
