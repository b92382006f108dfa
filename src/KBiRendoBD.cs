/*
 * Exposes a COM class that forwards calls from COM clients to a session-based WCF service through
 * the proxy held in com, turning the object arguments COM passes into the object arrays the
 * service contract expects. Set_Appserver must run first to build the proxy, and ProgramLogin
 * records the login data that InicializaServer later replays to reconnect. When a call fails with
 * a CommunicationException or TimeoutException, some methods rebuild the channel, log in again and
 * retry once, two return 0 with the error text, and the rest rethrow. Errors that reach the caller
 * are COMExceptions carrying the service fault message, the exception type name with the
 * inactivity notice, or the type name with the exception's own message.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KBiRendoBD.ServiceReference;
using KactusDiscovery;

namespace KBiRendoBD
{
    /// <summary>
    /// Registered for COM under the ProgId below; AutoDual also exposes the class's own public
    /// members through a dual class interface.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("A509DB34-4081-45D4-8BA6-376E2C93584A")]
    [ProgId("KBiRendoBD.KBiRendo")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KBiRendo : IKBiRendo,IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy used by every forwarding method; it stays null until Set_Appserver runs, so an
        /// earlier call fails with a NullReferenceException that the catch-all handler turns into a
        /// COMException.
        /// </summary>
        IKBiRendoWCF com = null;
        /// <summary>
        /// Login input kept by ProgramLogin so that InicializaServer can log in again with the same
        /// data after the channel is rebuilt.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login in InicializaServer; nothing else reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the proxy.
        /// </summary>
        private string g_Servidor;
        private string g_Puerto;
        /// <summary>
        /// Spanish notice telling the user that the inactivity time was exceeded and to log in
        /// again; it is appended to the exception type name for communication and timeout failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the proxy from the stored server and port and replays the stored login, so the
        /// caller can retry its request on a fresh session. It needs an earlier Set_Appserver and
        /// ProgramLogin, otherwise it reconnects with null values.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);
            // A result of 1 is treated as a failed login. ProgramLogin itself swallows
            // communication and timeout errors and returns 0, so an unreachable server does not
            // throw here; the caller's retry then fails on the new channel instead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region Implementacion Objeto AppServer
       
        /// <summary>
        /// Forwards an update delta to the service and returns the service result, reconnecting and
        /// retrying once on communication or timeout failures.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException is caught before CommunicationException because it derives from it;
            // in the reverse order a service fault would trigger a reconnect instead of being
            // reported with its own message.
            try
            {
                object dataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a null
                // variant rather than an empty one.
                return dataOUT == null ? System.DBNull.Value : dataOUT;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // Reconnects and repeats the call once. An exception from the repeated call is not
                // handled by the sibling catch blocks below and reaches the COM caller as that
                // exception.
                InicializaServer();
                object dataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return dataOUT == null ? System.DBNull.Value : dataOUT;
            }
            catch (System.TimeoutException exception)
            {
                InicializaServer();
                object dataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return dataOUT == null ? System.DBNull.Value : dataOUT;
            }
            catch (Exception ex)
            {
              
                // The error text is the exception's full type name followed directly by its
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName  + ex.Message);
            }
        }

        /// <summary>
        /// Normalises COM-style arguments before fetching records: a null command becomes an empty
        /// string and a single parameter is wrapped into an array, as the service contract requires
        /// object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            
            // A DBNull parameter is turned into an empty string first, so it ends up wrapped as
            // {""}.
            if(Params is DBNull)
                 Params = "";

            object[] arrParams = null;

            // An array is passed as is; any other value is wrapped, so Params = 5 becomes {5} and
            // a null Params becomes {null}.
            if (Params is object[] && !(Params is System.DBNull))
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                object dataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to an empty string instead of receiving whatever
                // the service returned in arrParams.
                Params = "";
                return dataOUT;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // Unlike the single-retry methods below, both communication failures and timeouts
                // reconnect and repeat the fetch here, using the same normalised arguments.
                InicializaServer();
                object dataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return dataOUT;
            }
            catch (System.TimeoutException exception)
            {
                InicializaServer();
                object dataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return dataOUT;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends a data request to the named provider, passing DBNull as a one-element array {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (Data is System.DBNull) {
                arrData = new object[1];
                arrData[0] = "";
            } else
                arrData = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // Only communication failures reconnect and retry; a timeout is reported with the
                // inactivity notice instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + Message);
            }
            catch (Exception ex)
               
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's provider names; communication failures trigger one reconnect and
        /// retry, and timeouts are reported with the inactivity notice.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + Message);
            }
            catch (Exception ex)
                
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName  + ex.Message);
            }
        }

        /// <summary>
        /// Fetches provider parameters with the same error handling as AS_GetProviderNames;
        /// OwnerData is passed by reference both ways.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + Message);
            }
            catch (Exception ex)
               
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName  + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request unchanged, with one reconnect and retry on communication failure
        /// only.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + Message);
            }
            catch (Exception ex)
              
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a provider command with no retry at all: every failure becomes a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // A lost connection is reported with its own message here, not with the inactivity
                // notice.
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + Message);
            }
            catch (Exception ex)
               
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Must be called before any other member. It stores server and port for later reconnects
        /// and replaces the proxy with a new channel built by ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
            com = new ServiceWrapper<IKBiRendoWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Logs in to the service and returns its result code, and records the input so reconnects
        /// can repeat the login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so the value is kept for replay even when it is not an
                // object array.
                g_data_in = p_data_in;
                object[] data_in = (object[])p_data_in;
                object[] data_out;
                int valReturn = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return valReturn;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // Communication and timeout failures do not throw: the method returns 0, sets the
                // output to a boxed 0 and passes the exception text as the error.
                p_data_out = 0;
                p_txtError = exception.Message;
                return 0;
            }
            catch (System.TimeoutException exception)
            {
                p_data_out = 0;
                p_txtError = exception.Message;
                return 0;
            }
            catch (Exception ex)
               
            {
                // Unlike most methods, the catch-all error text here holds only the message,
                // without the type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards a generic request and returns the service code, mapping DBNull input to {""}; a
        /// non-array input fails at the cast before the try and is not converted.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;

            if (pDataIN is System.DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
                dataIn = (object[])pDataIN;

            try
            {
                object[] arrData;
                int iRetorno = com.Generic(dataIn, out arrData);
                pDataOUT = arrData;
                return iRetorno;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // No reconnect here: communication failures and timeouts are reported with the
                // type name and the inactivity notice.
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + Message);
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's current date; failures become COMExceptions whose type name and
        /// text are separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the program code to the service with no retry; errors are reported the same way
        /// as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                 com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the program array, forwards it with the parameter, user type and user code
        /// strings, and hands the service's output array back as an object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ArrPrograma = (object[])pArrPrograma;
                object[] DataOUT;
                com.BuscarPathProgramaArreglo(ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out DataOUT);
                pDataOUT = DataOUT;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and returns the service's integer result; a failed cast is
        /// reported by the catch-all handler.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] DataIn = (object[])pDataIN;

                return com.GenerarRMT(DataIn);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and forwards it, with no result and no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] DataIn = (object[])pDataIN;
                com.AsignaEmpresa(DataIn);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs an SQL request and returns its code, its output array and the error text,
        /// reconnecting and retrying once on communication or timeout failures.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] DataIn = (object[])pDataIN;
                object[] DataOUT;
                int iRetorno=com.EjecutarSQL(DataIn, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return iRetorno;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                InicializaServer();
                // The input is cast again because the array declared inside the try is out of
                // scope here.
                object[] DataIn = (object[])pDataIN;
                object[] DataOUT;
                int iRetorno = com.EjecutarSQL(DataIn, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return iRetorno;
            }
            catch (System.TimeoutException exception)
            {
                InicializaServer();
                object[] DataIn = (object[])pDataIN;
                object[] DataOUT;
                int iRetorno = com.EjecutarSQL(DataIn, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return iRetorno;
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a progress request with the same single reconnect and retry as EjecutarSQL.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIn;
                
                object[] arrDataOut;

                int iRetorno = com.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return iRetorno;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                InicializaServer();
                object[] arrDataIn = (object[])pDataIn;

                object[] arrDataOut;

                int iRetorno = com.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return iRetorno;
            }
            catch (System.TimeoutException exception)
            {
                InicializaServer();
                object[] arrDataIn = (object[])pDataIn;

                object[] arrDataOut;

                int iRetorno = com.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return iRetorno;
            }
            catch (Exception ex)
            
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a processing request. Like ProgramLogin, it turns communication and timeout
        /// failures into a 0 return with the exception text instead of retrying.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIn;

                object[] arrDataOut;

                int iRetorno = com.Procesar(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return iRetorno;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                pDataOut = 0;
                pStError = exception.Message;
                return 0;
            }
            catch (System.TimeoutException exception)
            {
                pDataOut = 0;
                pStError = exception.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Releases the proxy channel when one was created; the cast assumes the proxy also
        /// implements IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws;
                // otherwise Close ends the session normally.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
                
            }
        }

    }
}
