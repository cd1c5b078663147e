using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF hacia el servidor de aplicaciones: pStServidor es el nombre del equipo
    /// y pStPuerto su puerto TCP.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress(String.Format("net.tcp://{0}:{1}/", pStServidor, pStPuerto)));
            Channel = factory.CreateChannel();
        }
    }
}
