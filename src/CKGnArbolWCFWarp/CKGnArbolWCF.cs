/*
 * Exposes a WCF service to COM clients: KGnArbol forwards each AS_ call of IAppServer and each
 * IKGnArbol call to a session-based channel held in com, adapting COM variants (DBNull, single
 * values) to the object[] arguments the service contract takes. Set_Appserver must run first to
 * build the channel, and ProgramLogin should follow, because InicializaServer replays both with
 * the stored server, port and login data when a call fails with CommunicationException. Some
 * methods then repeat the call once, while the rest only rethrow. Service faults and other errors
 * reach the caller as COMException, and Dispose closes or aborts the channel.
 */
namespace KGnArbolBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Midas;
    using ServiceReference;
    using KactusDiscovery;

    /// <summary>
    /// The fixed Guid and ProgId let COM clients create this class by name, and AutoDual generates
    /// a dual class interface so both early- and late-bound callers can use it.
    /// </summary>
    [Guid("E5ABA09C-11DD-4608-A210-47C835AE7A4D"), ProgId("KGnArbolBD.KGnArbol"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class KGnArbol : IKGnArbol, IAppServer, IDisposable
    {

        #region Public Methods

        /// <summary>
        /// Sends a delta of changes to the service. On CommunicationException it reconnects, logs
        /// in again and repeats the call once; that repeat sits outside the try, so an error from
        /// it reaches the caller unconverted. A timeout also reconnects, but then fails with the
        /// type name followed by the fixed inactivity text in Message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM sees as a Null variant rather than
                // an empty one.
                if (oResult == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return oResult;
                }
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oResult == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return oResult;
                }
            }
            catch (TimeoutException tEx)
            {
                InicializaServer();
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reads records from a provider. Both CommunicationException and TimeoutException trigger
        /// a reconnect and a single repeat of the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull Params becomes an empty string, which the next step wraps, so the service
            // receives {""}.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] Parametros;

            // The contract needs object[]: an array passes as is, and any other value is wrapped
            // in a one-element array, e.g. Params = 5 gives {5}.
            if (Params is object[])
            {
                Parametros = (object[])Params;
            }
            else
            {
                Parametros = new object[1];
                Parametros[0] = Params;
            }

            try
            {
                object oResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so whatever the
                // service wrote back into Parametros is not passed on.
                Params = "";
                return oResult;

            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object oResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return oResult;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object oResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return oResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends a data request. The cast of Data happens before the try, so a value that is
        /// neither DBNull nor object[] fails with InvalidCastException rather than COMException.
        /// Only CommunicationException leads to a reconnect and a single repeat.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Parametros;
            
            // DBNull is replaced by {""} so the service always receives an array.
            if (!(Data is DBNull))
            {
                Parametros = (object[])Data;
            }
            else
            {
                Parametros = new object[1];
                Parametros[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, Parametros);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Parametros);
            }
            catch (TimeoutException tEx)
            {
                // A timeout here fails at once without reconnecting, reporting the type name plus
                // the fixed inactivity text.
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Lists the provider names. A CommunicationException leads to a reconnect and one repeat,
        /// and every other failure becomes a COMException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reads a provider's parameters, with the same single reconnect-and-repeat on
        /// CommunicationException.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request, with the same single reconnect-and-repeat on
        /// CommunicationException.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a command on a provider. No reconnect is tried here: a CommunicationException
        /// becomes a COMException carrying its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in on the service and returns its result code. The raw input is stored in g_data_in
        /// before anything else so InicializaServer can replay the same login after a reconnect.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                // The input must be an object[], otherwise the cast throws and the general catch
                // turns it into a COMException.
                object[] oVariantData = (object[])p_data_in;
                object[] p_data_out2;

                Int32 iResult = com.ProgramLogin(oVariantData, out p_data_out2, out p_txtError);

                p_data_out = p_data_out2;
                return iResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cEx)
            {
                // Communication and timeout failures are not thrown: they return 1 with p_data_out
                // set to 0 and the exception text in p_txtError, which is the code
                // InicializaServer checks.
                p_data_out = 0;
                p_txtError = cEx.Message;
                return 1;
            }
            catch (TimeoutException tEx)
            {
                p_data_out = 0;
                p_txtError = tEx.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards a generic request. DBNull input becomes {""}, and any other input must be
        /// object[]; that cast sits before the try. No failure here reconnects, and each one
        /// becomes a COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] oVariantData;
            if (pDataIN is DBNull)
            {
                oVariantData = new object[1];
                oVariantData[0] = "";
            }
            else
            {
                oVariantData = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUT2;
                Int32 iResult = com.Generic(oVariantData, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return iResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cEx)
            {
                // Communication and timeout failures report the exception type name followed by
                // the fixed inactivity text, not the exception's own message.
                throw new COMException(cEx.GetType().FullName+ Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. Every failure is rethrown as COMException, with two
        /// spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program code to the service, and failures map to COMException in the same way
        /// as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Converts the program array to object[] for the call and hands back the array the service
        /// returns through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] pDataOUTArreglo;

                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTArreglo);

                pDataOUT = pDataOUTArreglo;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The input is cast to object[] inside the try, so a wrong type also ends as COMException.
        /// The method returns the service's integer result.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataINArreglo = (object[])pDataIN;

                return com.GenerarRMT(pDataINArreglo);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the input array to the service, and no reconnect is attempted on any failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrData = (object[])pDataIN;

                com.AsignaEmpresa(arrData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs SQL on the service. A CommunicationException leads to a reconnect and one repeat
        /// built from the same pDataIN, while a timeout reconnects and then fails with the
        /// inactivity text.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrData = (object[])pDataIN;

                object[] pDataOUTData;

                int iResult = com.EjecutarSQL(arrData, out pDataOUTData, out pStError);

                pDataOUT = pDataOUTData;

                return iResult;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the array from the try block is out of scope
                // here.
                object[] arrData = (object[])pDataIN;

                object[] pDataOUTData;

                int iResult = com.EjecutarSQL(arrData, out pDataOUTData, out pStError);

                pDataOUT = pDataOUTData;

                return iResult;
            }
            catch (TimeoutException tEx)
            {
                InicializaServer();
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the channel from the stored server and port, then replays the last login, so it
        /// depends on Set_Appserver and ProgramLogin having run earlier. A login result of 1 is
        /// turned into a COMException carrying the error text, so the caller's repeat is never
        /// reached.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);
            int iRes = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (iRes == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #endregion

        /// <summary>
        /// Channel to the service, created by Set_Appserver. Every public call goes through it, and
        /// it is null until then.
        /// </summary>
        private IKGnArbolWCF com;
        /// <summary>
        /// Login input kept for InicializaServer. g_data_out and g_Txterror only receive the
        /// results of the replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver, reused on reconnect.
        /// </summary>
        private string g_Servidor;
        private string g_Puerto;
        /// <summary>
        /// Fixed Spanish text telling the user the inactivity time was exceeded and to log in
        /// again. Several handlers append it to the exception type name.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Stores the server and port for later reconnects and replaces com with a new channel from
        /// ServiceWrapper.
        /// </summary>
        public void Set_Appserver(String pStServidor, String pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
            com = new ServiceWrapper<IKGnArbolWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel cannot be closed normally, so it is aborted, and any other state
        /// gets a normal Close. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel clientChannel = (IClientChannel)com;
                if (clientChannel.State == CommunicationState.Faulted)
                {
                    clientChannel.Abort();
                }
                else
                {
                    clientChannel.Close();
                }
            }
        }

        /// <summary>
        /// COM creation needs a public parameterless constructor. The object cannot make calls
        /// until Set_Appserver has run.
        /// </summary>
        public KGnArbol()
        {
        }
    }
}
