/*
 * Acts as a COM object that forwards each call to the IJuradWcfService contract over a WCF
 * channel, converting COM variants into the object[] arrays the contract expects and wrapping
 * service errors in COMException. Set_Appserver has to run before any other call, since it builds
 * the channel held in com. ProgramLogin records its input so InicializaServer can rebuild the
 * channel and replay the login. On a CommunicationException most AS_ methods and EjecutarSQL
 * reconnect and retry once, AS_ApplyUpdates, AS_GetRecords and EjecutarSQL do the same on a
 * timeout, and the other calls report the session-expired message. Dispose releases the last
 * channel.
 */
using System.Runtime.InteropServices;

using System;

using KactusDiscovery;

using KSlJuradBD.ServiceReference;
using Midas;

using System.ServiceModel;



namespace KSlJuradBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("44630D5C-8162-4A5A-B142-0C770FF94646"), ProgId("KSlJuradBD.KSlJurad")]
    public class KSlJurad : IKSlJurad, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced on every Set_Appserver call, including each reconnect done by InicializaServer.
        /// Set_Appserver aborts the channel it replaces. Dispose closes the channel held here then.
        /// </summary>
        IJuradWcfService com = null;

        /// <summary>
        /// Input of the most recent ProgramLogin call, stored before the service answers so that
        /// InicializaServer can replay it after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of logins replayed by InicializaServer.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Holds the error text of a replayed login, which becomes the message of the COMException
        /// thrown when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Both address values are kept so InicializaServer can pass them again to Set_Appserver
        /// when it rebuilds the channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Reported after the exception's full type name when a call treats a timeout or
        /// communication error as an expired session instead of reconnecting.
        /// </summary>
        private string SessionExpiredMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null; a forwarding call made before Set_Appserver hits a
        /// NullReferenceException inside its try block, which the general catch turns into a
        /// COMException.
        /// </summary>
        public KSlJurad()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved address values, then repeats the last login. The
        /// order matters because login has to go over the new channel. It throws when login returns
        /// 1, which ProgramLogin also gives on a network failure.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            // ProgramLogin writes its outputs straight into g_data_out and g_Txterror, and stores
            // g_data_in again unchanged.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // Thrown from within the caller's catch block, so the pending retry never runs and
                // this COMException reaches the COM client.
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // Saved first, so a later reconnect reuses exactly these values.
            g_valueA = valueA;
            g_valueB = valueB;

            // The previous channel is aborted rather than closed because Abort works in any state,
            // whereas Close throws on a faulted channel, which it may be when InicializaServer
            // calls this from a catch block.
            if (com != null) ((IClientChannel)com).Abort();
            // The new channel also gets OnChannelFaulted on its Faulted event.
            com = new ServiceWrapper<IJuradWcfService>(valueA, valueB).Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;


        }

        #region IAppServer Members


        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                // The service's out and ref values flow straight into the caller's ErrorCount and
                // OwnerData.
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is swapped for DBNull.Value so COM sees a Null variant instead of
                // an Empty one.
                return (result == null) ? DBNull.Value : result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // first, as in every method here; otherwise a fault returned by the service would
                // trigger a reconnect and a second attempt.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and logs in again, then retries once; an exception from the retry
                // leaves this method unconverted, because the sibling catch blocks do not cover
                // code inside a catch.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null) ? DBNull.Value : result;
            }
            catch (TimeoutException)
            {
                // Unlike most forwarding methods, a timeout here is handled like a lost
                // connection, with a reconnect and one retry.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null) ? DBNull.Value : result;
            }
            catch (Exception ex)
            {
                // Any other exception is reported with its full type name directly followed by its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(String ProviderName, Int32 Count, out int RecsOut, Int32 Options, String CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives "" instead of a null command text.
            if (CommandText == null) CommandText = "";
            // DBNull becomes "" here and is then wrapped, so DBNull arrives as { "" }; a scalar
            // such as 5 arrives as { 5 }, and an object[] is passed as is.
            if (Params is DBNull) Params = "";
            Object[] p;
            if (!(Params is Object[]) || Params is DBNull)
            {
                p = new object[] { Params };
            }
            else
            {
                p = (object[])Params;
            }
            object result;
            try
            {
                // p is passed by ref, but any array the service hands back there is not copied
                // into Params.
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // Params is set to "" after a successful call, so the caller's variable no longer
                // holds what it passed.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-retry as AS_ApplyUpdates, reusing the already wrapped p.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(String ProviderName, object Data)
        {
            Object[] p;
            // DBNull becomes { "" }; any other value is cast, and because the cast sits outside
            // the try, a value that is not object[] reaches the caller as InvalidCastException
            // rather than COMException.
            if (Data is DBNull)
            {
                p = new object[] { "" };
            }
            else
            {
                p = (object[])Data;
            }

            try
            {
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Only a communication error reconnects here; the retry reuses p.
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (TimeoutException ex)
            {
                // A timeout does not reconnect; it is reported as an expired session, e.g.
                // "System.TimeoutException" followed directly by the message.
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so nothing is converted before the call; error handling
                // matches AS_DataRequest.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref to the channel, so the value the service returns
                // replaces the caller's.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retried once after InicializaServer rebuilds the channel and repeats the login.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as the raw variant, without the object[] wrapping done for Data
                // in AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Params is forwarded by ref without wrapping, and no error here reconnects: a
        /// communication error becomes a COMException carrying only its message.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText,ref Params ,ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #region IKSlJurad Members

        /// <summary>
        /// Saves the input before calling so reconnects can replay it, even if this call itself
        /// fails. On a communication error or timeout it returns 1 with the message in p_txtError
        /// instead of throwing, so InicializaServer reports it as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // g_data_in is stored before this cast, so even input that fails the cast replaces
                // the data later replayed; the resulting InvalidCastException is reported as a
                // COMException with its message only.
                Object[] p = (object[])p_data_in;
                object[] result;
                int resultado = com.ProgramLogin(p, out result, out p_txtError);
                p_data_out = result;
                return resultado;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On failure p_data_out is set to the integer 0, not null, and the return value 1
                // marks the failed login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p;
            // DBNull becomes { "" }; other values are cast outside the try, as in AS_DataRequest.
            if (pDataIN is DBNull)
            {
                p = new object[] { "" };
            }
            else
            {
                p = (object[])pDataIN;
            }

            try
            {
                object[] result;
                int c = com.Generic(p, out result);
                pDataOUT = result;
                return c;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect: a lost connection is reported as an expired session, the same as a
                // timeout.
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Here the type name and message are separated by two spaces, e.g.
                // "System.TimeoutException  " followed by the message.
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Same error mapping as BuscarFechaServidor, with no return value to pass back.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {                
                // The cast is inside the try, so input that is not object[] surfaces as a
                // COMException naming InvalidCastException.
                Object[] p = (object[])pArrPrograma;
                object[] result;
                com.BuscarPathProgramaArreglo(p, pStParams, pStTipUsua, pStCodUsua, out result);
                // The array filled by the service is passed back through the out parameter.
                pDataOUT = result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Cast and call follow the BuscarPathProgramaArreglo pattern; the service's
                // integer result is returned unchanged.
                Object[] p = (object[])pDataIN;
                return com.GenerarRMT(p);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same conversion and error mapping as GenerarRMT, with nothing returned.
                Object[] p = (object[])pDataIN;
                com.AsignaEmpresa(p);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Declared outside the try so the retry in the catch blocks can reuse them.
            Object[] p;
            object[] resultado;
            int c;
            try
            {
                p = (object[])pDataIN;
                c = com.EjecutarSQL(p, out resultado, out pStError);
                pDataOUT = resultado;
                return c;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects on a lost connection and on a timeout, then recasts pDataIN and
                // retries once; the retry assigns pStError and pDataOUT.
                InicializaServer();
                p = (object[])pDataIN;
                c = com.EjecutarSQL(p, out resultado, out pStError);
                pDataOUT = resultado;
                return c;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                p = (object[])pDataIN;
                c = com.EjecutarSQL(p, out resultado, out pStError);
                pDataOUT = resultado;
                return c;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Registered on the Faulted event of each channel that Set_Appserver creates.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close would throw on it; any other state
                // gets a graceful Close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion


    }
}
