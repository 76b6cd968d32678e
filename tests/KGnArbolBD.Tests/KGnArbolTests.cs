namespace KGnArbolBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using KGnArbolServer;
    using Xunit;

    public class KGnArbolTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KGnArbol arbol = new KGnArbol();

        public KGnArbolTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KGnArbolService.Abrir(puerto);
        }

        public void Dispose()
        {
            arbol.Dispose();
            host.Close();
        }

        private int Login(string usuario, out object datos, out string error)
        {
            arbol.Set_Appserver("localhost", puerto.ToString());
            return arbol.ProgramLogin(new object[] { usuario }, out datos, out error);
        }

        [Fact]
        public void ProgramLoginAbreLaSesion()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("ADMIN", out datos, out error));
            Assert.Equal(new object[] { "ADMIN" }, (object[])datos);
        }
    }
}
