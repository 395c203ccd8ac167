/*
 * Builds an unsecured net.tcp client channel for contract T to host:port/service, with the
 * known-types behavior applied before the channel is created.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal hacia el servicio del servidor de aplicaciones.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string hostPuerto, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + hostPuerto + "/" + servicio));
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
