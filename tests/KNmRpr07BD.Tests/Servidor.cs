using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmRpr07WCF;

namespace KNmRpr07BD.Tests
{
    // Abre en este proceso el servidor de stubs/KNmRpr07WCF, en un puerto libre de loopback
    // y con una base de datos nueva en una carpeta temporal.
    public class Servidor : IDisposable
    {
        public string Direccion;
        private string archivo = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
        private ServiceHost host;

        public Servidor()
        {
            // Port 0 makes the system pick a free loopback port, which is released so the host can
            // bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Direccion = "localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServicioKNmRpr07.Abrir(Direccion, "KNmRpr07WCF", archivo);
        }

        // Corta todas las sesiones y vuelve a abrir el servidor en la misma direccion.
        public void Reiniciar()
        {
            // Abort drops open sessions at once. Reusing archivo keeps the data, which the tests
            // expect.
            host.Abort();
            host = ServicioKNmRpr07.Abrir(Direccion, "KNmRpr07WCF", archivo);
        }

        public void Dispose()
        {
            host.Abort();
            File.Delete(archivo);
        }
    }
}
