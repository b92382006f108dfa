/*
 * Opens a typed WCF client channel of T, over net.tcp without security, to the KBiRendoWCF
 * endpoint at the given server and port, and exposes it through Channel.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/KBiRendoWCF");
            Channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }
    }
}
