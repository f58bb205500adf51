using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // servidor: nombre del servidor de aplicaciones; puerto: su puerto net.tcp.
        // El servicio es el nombre del contrato sin su I inicial (IKGnLogboWCF da KGnLogboWCF).
        public ServiceWrapper(string servidor, string puerto)
        {
            string direccion = "net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name.Substring(1);
            // CreateChannel does not connect, so an unreachable server only fails on the first
            // call through Channel.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion).CreateChannel();
        }
    }
}
