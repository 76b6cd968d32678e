// Plain stand-in for the Kactus application server (its providers and database are not rebuilt):
// it serves the contract KGnArbolBD.ServiceReference.IKGnArbolWCF and answers each call from what it receives.
namespace KGnArbolServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using KGnArbolBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnArbolService : IKGnArbolWCF
    {
        private bool sesionIniciada;
        private readonly List<string> proveedores = new List<string>();

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KGnArbolService));
            host.AddServiceEndpoint(typeof(IKGnArbolWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KGnArbolWCF");
            host.Open();
            return host;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RegistrarProveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = Texto(Delta) == "" ? 1 : 0;
            return ErrorCount == 0 ? null : "AS_ApplyUpdates: el delta de " + ProviderName + " está vacío";
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RegistrarProveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Texto(ProviderName, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RegistrarProveedor("AS_DataRequest", ProviderName, (object)Data);
            return Texto(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RegistrarProveedor("AS_GetParams", ProviderName, OwnerData);
            OwnerData = Texto(ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RegistrarProveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            OwnerData = Texto(ProviderName, OwnerData);
            return Texto(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RegistrarProveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = Texto(ProviderName, CommandText, Params);
            OwnerData = Texto(ProviderName, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin({0})", Texto((object)pDataIN));
            string usuario = pDataIN == null || pDataIN.Length == 0 ? "" : Texto(pDataIN[0]);
            sesionIniciada = usuario != "";
            pDataOUT = sesionIniciada ? new object[] { usuario } : new object[0];
            pStError = sesionIniciada ? "" : "ProgramLogin: falta el usuario";
            return sesionIniciada ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", (object)pDataIN);
            bool vacia = Texto(pDataIN[0]) == "";
            pDataOUT = vacia ? new object[0] : pDataIN;
            pStError = vacia ? "EjecutarSQL: la sentencia está vacía" : "";
            return vacia ? 1 : 0;
        }

        // Prints the call, then refuses it when the session has not logged in or its first value (the provider,
        // program or input array) is empty.
        private void Registrar(string operacion, params object[] valores)
        {
            Console.WriteLine("{0}({1})", operacion, Texto(valores));
            if (!sesionIniciada)
            {
                throw new FaultException("Sesión no iniciada");
            }
            if (valores.Length > 0 && (valores[0] == null || valores[0] as string == "" || (valores[0] as object[])?.Length == 0))
            {
                throw new FaultException(operacion + ": falta el proveedor, el programa o los datos");
            }
        }

        private void RegistrarProveedor(string operacion, string ProviderName, params object[] valores)
        {
            Registrar(operacion, new object[] { ProviderName }.Concat(valores).ToArray());
            if (!proveedores.Contains(ProviderName))
            {
                proveedores.Add(ProviderName);
            }
        }

        private static string Texto(params object[] valores)
        {
            return string.Join("|", valores.Select(v => v is object[] ? "[" + Texto((object[])v) + "]" : v is byte[] ? Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, CultureInfo.InvariantCulture)));
        }
    }
}
