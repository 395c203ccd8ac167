/*
 * Replaces each operation's serializer behavior on an endpoint with one that adds the operation's
 * declared known types to the list WCF passes in. ServiceWrapper and the test server both call
 * Apply before creating the channel or opening the host.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono solo pasa los ServiceKnownType de una operacion al serializador en las
    // operaciones asincronas; este comportamiento los pasa tambien en las sincronas.
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        /// <summary>
        /// Builds a new list so that WCF's list is left as it is, then merges in the operation's
        /// own KnownTypes.
        /// </summary>
        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> types = new List<Type>(knownTypes);
            types.AddRange(operation.KnownTypes);
            return new DataContractSerializer(type, name, ns, types);
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                // Removing it first leaves this subclass as the one behavior that builds
                // serializers for the operation.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
