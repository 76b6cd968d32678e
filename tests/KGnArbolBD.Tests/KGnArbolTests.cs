/*
 * Checks that KGnArbol relays every call to the WCF service and returns its answers in the shapes
 * a COM caller expects: out values, DBNull for a null result, COMException carrying the fault
 * text, and a working session after a server restart. xUnit builds a new instance per test, so
 * each test has its own host and client. Most tests call Login first, since KGnArbolService
 * refuses everything but ProgramLogin until a user has logged in on that session. Expected strings
 * follow KGnArbolService.Texto, which joins values with a bar and wraps arrays in brackets.
 */
namespace KGnArbolBD.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Text;
    using KGnArbolServer;
    using Midas;
    using Xunit;

    // Drives KGnArbol as the COM caller does, against the stand-in service hosted in-process on a free loopback port.
    public class KGnArbolTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        /// <summary>
        /// The client is bound to the host only when Set_Appserver runs, inside Login or directly
        /// in a test.
        /// </summary>
        private readonly KGnArbol arbol = new KGnArbol();

        public KGnArbolTests()
        {
            // Binding to port 0 lets the system pick an unused loopback port. The listener is
            // stopped at once so the service host can open that port.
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

        /// <summary>
        /// This is the same object as arbol, seen through the Midas interface. The AS_ calls
        /// therefore use its signatures, such as ref object Params, rather than the contract's
        /// object[].
        /// </summary>
        private IAppServer Servidor
        {
            get { return arbol; }
        }

        /// <summary>
        /// KGnArbolService answers 0 for a non-empty user and 1, with an error text, for an empty
        /// one.
        /// </summary>
        private int Login(string usuario, out object datos, out string error)
        {
            arbol.Set_Appserver("localhost", puerto.ToString());
            return arbol.ProgramLogin(new object[] { usuario }, out datos, out error);
        }

        /// <summary>
        /// The service is per session, so the new host on the same port holds no logged-in session,
        /// and the client's open session is lost.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = KGnArbolService.Abrir(puerto);
        }

        private void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("ADMIN", out datos, out error));
        }

        [Fact]
        public void ProgramLoginAbreLaSesion()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("ADMIN", out datos, out error));
            Assert.Equal(new object[] { "ADMIN" }, (object[])datos);
        }

        [Fact]
        public void ProgramLoginSinUsuarioDevuelveElError()
        {
            object datos;
            string error;
            Assert.Equal(1, Login("", out datos, out error));
            Assert.Equal("ProgramLogin: falta el usuario", error);
        }

        [Fact]
        public void ProgramLoginSinRespuestaDelServidorDevuelveUno()
        {
            Login();
            Reiniciar();
            object datos;
            string error;
            // After the restart, ProgramLogin is expected to report failure as 1 with some error
            // text rather than throw.
            Assert.Equal(1, arbol.ProgramLogin(new object[] { "ADMIN" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        /// <summary>
        /// Each row is the Params value, the bracketed text the service builds from the array it
        /// receives, and the RecsOut it reports as that array's length. A single value such as "01"
        /// arrives as a one-element array, giving [01] and 1. DBNull also counts as one element.
        /// </summary>
        public static IEnumerable<object[]> Parametros()
        {
            yield return new object[] { DBNull.Value, "[]", 1 };
            yield return new object[] { "01", "[01]", 1 };
            yield return new object[] { new object[] { "01", 7 }, "[01|7]", 2 };
        }

        [Theory]
        [MemberData(nameof(Parametros))]
        public void AS_GetRecordsEnviaLosParametrosComoArreglo(object parametros, string enviados, int registros)
        {
            Login();
            int recsOut;
            object dueno = "";
            // The null CommandText becomes an empty string in Texto, hence the double bar in
            // dspEmpleados||.
            object resultado = Servidor.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parametros, ref dueno);
            Assert.Equal("dspEmpleados||" + enviados, resultado);
            Assert.Equal(registros, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdatesDevuelveDBNullOElErrorDelServidor()
        {
            Login();
            int errores;
            object dueno = "";
            // The service returns null when the delta has text, and the client is expected to turn
            // that into DBNull.Value.
            Assert.Equal(DBNull.Value, Servidor.AS_ApplyUpdates("dspEmpleados", Encoding.UTF8.GetBytes("delta"), -1, out errores, ref dueno));
            Assert.Equal(0, errores);
            // An empty byte array decodes to an empty string, so the service sets ErrorCount to 1
            // and returns its message.
            Assert.Equal("AS_ApplyUpdates: el delta de dspEmpleados está vacío", Servidor.AS_ApplyUpdates("dspEmpleados", new byte[0], -1, out errores, ref dueno));
            Assert.Equal(1, errores);
        }

        [Fact]
        public void LasOtrasLlamadasDeIAppServerDevuelvenLoQueCalculaElServidor()
        {
            Login();
            object dueno = "d";
            // OwnerData becomes provider|OwnerData and is also returned, so dueno turns into
            // dspA|d. AS_RowRequest then prefixes dspB to that value.
            Assert.Equal("dspA|d", Servidor.AS_GetParams("dspA", ref dueno));
            Assert.Equal("dspA|d", dueno);
            Assert.Equal("dspB|fila|3", Servidor.AS_RowRequest("dspB", "fila", 3, ref dueno));
            Assert.Equal("dspB|dspA|d", dueno);
            Assert.Equal("dspC|[x|y]", Servidor.AS_DataRequest("dspC", new object[] { "x", "y" }));
            Assert.Equal("dspC|[]", Servidor.AS_DataRequest("dspC", DBNull.Value));
            object parametros = "p";
            Servidor.AS_Execute("dspD", "EXEC", ref parametros, ref dueno);
            Assert.Equal("dspD|EXEC|p", parametros);
            // Providers are listed in the order each was first used in this session.
            Assert.Equal("dspA,dspB,dspC,dspD", Servidor.AS_GetProviderNames());
        }

        [Fact]
        public void GenericDevuelveElCodigoYLosDatosDelServidor()
        {
            Login();
            object salida;
            Assert.Equal(2, arbol.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, (object[])salida);
            // For DBNull the test expects a count of 1 and one empty string back, so a non-array
            // input travels as a one-element array.
            Assert.Equal(1, arbol.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidorDevuelveElRelojDelServidor()
        {
            Login();
            // Client and host share the process clock, so a one-minute window on either side is
            // enough.
            Assert.InRange(arbol.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresaLleganAlServidor()
        {
            Login();
            arbol.ActualizarSalidas("KGN001");
            arbol.AsignaEmpresa(new object[] { "01" });
            // An empty string or empty array as first value makes the service fault with a message
            // that starts with the operation name. That text is expected as the COMException
            // message.
            Assert.StartsWith("ActualizarSalidas:", Assert.Throws<COMException>(() => arbol.ActualizarSalidas("")).Message);
            Assert.StartsWith("AsignaEmpresa:", Assert.Throws<COMException>(() => arbol.AsignaEmpresa(new object[0])).Message);
        }

        [Fact]
        public void BuscarPathProgramaArregloYGenerarRMTDevuelvenSuArregloYCuenta()
        {
            Login();
            object salida;
            arbol.BuscarPathProgramaArreglo(new object[] { "KGN001" }, "p", "A", "ADMIN", out salida);
            Assert.Equal(new object[] { "KGN001", "p", "A", "ADMIN" }, (object[])salida);
            Assert.Equal(3, arbol.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Theory]
        [InlineData("SELECT 1", 0, "")]
        [InlineData("", 1, "EjecutarSQL: la sentencia está vacía")]
        public void EjecutarSQLDevuelveCodigoDatosYError(string sentencia, int codigo, string errorEsperado)
        {
            Login();
            object salida;
            string error;
            Assert.Equal(codigo, arbol.EjecutarSQL(new object[] { sentencia }, out salida, out error));
            Assert.Equal(errorEsperado, error);
            // On success the service echoes the input as the output. On an empty statement it
            // returns an empty array.
            Assert.Equal(codigo == 0 ? new object[] { sentencia } : new object[0], (object[])salida);
        }

        [Theory]
        [InlineData("AS_GetRecords")]
        [InlineData("AS_ApplyUpdates")]
        [InlineData("EjecutarSQL")]
        public void UnaSesionPerdidaSeAbreDeNuevoConElMismoLogin(string llamada)
        {
            Login();
            // The new service session has no login, so any success below means the client logged
            // in again by itself.
            Reiniciar();
            object salida;
            string error;
            int recsOut;
            object dueno = "";
            if (llamada == "AS_GetRecords")
            {
                object parametros = "01";
                salida = Servidor.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT", ref parametros, ref dueno);
                // A read is expected to succeed on the first attempt, with "01" sent as [01].
                Assert.Equal("dspEmpleados|SELECT|[01]", salida);
            }
            else
            {
                // A call that changes data is not sent again after a timeout: it fails, and the next one runs on the new session.
                Func<object> cambio = llamada == "EjecutarSQL"
                    ? (Func<object>)(() => arbol.EjecutarSQL(new object[] { "UPDATE T SET A = 1" }, out salida, out error))
                    : () => Servidor.AS_ApplyUpdates("dspEmpleados", Encoding.UTF8.GetBytes("delta"), -1, out recsOut, ref dueno);
                Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => cambio()).Message);
                // The (object)0 gives both branches of the conditional the type object, so the
                // boxed 0 from EjecutarSQL compares equal to the result of cambio.
                Assert.Equal(llamada == "EjecutarSQL" ? (object)0 : DBNull.Value, cambio());
            }
        }

        [Fact]
        public void UnFalloDelServidorLlegaComoCOMException()
        {
            arbol.Set_Appserver("localhost", puerto.ToString());
            // No login has happened, so the service throws its Sesión no iniciada fault, and that
            // exact text is expected as the COMException message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => arbol.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Login();
            arbol.Dispose();
            // Once the channel is closed, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => arbol.BuscarFechaServidor());
        }
    }
}
