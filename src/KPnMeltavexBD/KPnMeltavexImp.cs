/*
 * Exposes to COM clients a proxy that forwards both the Midas IAppServer calls and the
 * IKPnMeltavex operations to a WCF service channel held in com. Set_Appserver must run first to
 * build that channel and remember the server and port, and ProgramLogin then records the login
 * payload; InicializaServer later reuses both to rebuild the channel and log in again. COM
 * variants are reshaped into object[] before each call, and most failures are rethrown as
 * COMException. Some methods instead reconnect and retry once on communication or timeout errors.
 * Dispose closes or aborts the channel.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KPnMeltavexBD
{
    /// <summary>
    /// Registered with a fixed class GUID and ProgId and an AutoDual class interface, so COM and
    /// late-bound clients can create it and call its members directly.
    /// </summary>
    [ComVisible(true),
    ClassInterface(ClassInterfaceType.AutoDual),
	Guid("3E8A2022-5CCF-4E1F-860C-E549017F063E"),
    ProgId("KPnMeltavexBD.KPnMeltavex")]
    public class KPnMeltavex : IKPnMeltavex, IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel created by Set_Appserver; it stays null until then, so a call made
        /// earlier fails and surfaces through the general catch as a COMException.
        /// </summary>
        ServiceReference.IKPnMeltavexWCF com;
        /// <summary>
        /// Session-expired text appended to the exception type name when a timeout or, in some
        /// methods, a communication error is reported instead of retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is turned into DBNull.Value so the COM caller receives a null
                // variant rather than an empty one.
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it is caught first: a
                // fault sent by the service is reported by its message and never triggers a
                // reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // On a broken or timed-out channel the proxy rebuilds it, logs in again with the
                // saved payload and retries once; this retry sits inside the catch, so a second
                // failure propagates untranslated.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM may pass a null string; it is normalised to empty before the call.
            if(CommandText == null)
                CommandText = "";

            // A DBNull parameter becomes an empty string and then, by the wrapping below, the
            // one-element array {""}.
            if(Params is DBNull)
                Params = "";

            object[] arr;
            // The service expects object[]: an array is passed as is and any other value is
            // wrapped, so Params = 5 becomes {5}.
            if (Params is object[] && !(Params is DBNull))
            {
                arr = (object[])Params;
            }
            else
            {
                arr = new object[1];
                arr[0] = Params;
            }

            object result;

            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                // Params is reset to an empty string after each successful call; values the
                // service writes back into arr are not returned to the caller.
                Params = "";

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-retry path as in AS_ApplyUpdates, reusing the already
                // prepared arr.
                InicializaServer();

                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";

                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";

                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrDataIn;
            // DBNull becomes {""}; anything else is cast to object[] outside the try, so a
            // non-array value raises InvalidCastException rather than a COMException.
            if (!(Data is DBNull))
            {
                arrDataIn = (object[])Data;
            }
            else
            {
                arrDataIn = new object[1];
                arrDataIn[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication error reconnects here; a timeout is reported with the
                // session-expired text and no retry.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrDataIn);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // As in AS_DataRequest, reconnection and one retry apply only to communication
                // errors; a timeout is reported with the session-expired text.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) 
        {
            try
            {
                // Unlike the other AS_ methods, Execute never reconnects: a communication error is
                // reported by its message alone.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Last login payload, saved by ProgramLogin so InicializaServer can replay it after
        /// rebuilding the channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These two receive the outputs of the replayed login; only the error text is read, to
        /// build the exception.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        String g_Servidor, g_Puerto;

        /// <summary>
        /// Rebuilds the channel from the saved server and port, then repeats the last login. A
        /// return of 1 from ProgramLogin, which includes a communication or timeout failure during
        /// the login itself, aborts with a COMException carrying the error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;

            // A new channel is created on every call and replaces the previous one in com.
            com = new ServiceWrapper<ServiceReference.IKPnMeltavexWCF>(pStServidor, pStPuerto).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // Stored before the cast, so the payload kept for later re-login is exactly what
                // the caller passed.
                g_data_in = p_data_in;

                object[] arrDataIn = (object[])p_data_in;
                object[] arrData;

                // retorno is passed through unchanged; InicializaServer treats 1 as a failed
                // login.
                int retorno = com.ProgramLogin(arrDataIn, out arrData, out p_txtError);
                p_data_out = arrData;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout failures are not thrown here. They return 1 with a boxed
                // 0 as output and the exception text as error, which is the result
                // InicializaServer turns into a COMException.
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
            object[] arrDataIn;
            // DBNull input is sent as {""}; other values are cast to object[] before the try, so a
            // non-array raises InvalidCastException directly.
            if (pDataIN is DBNull)
            {
                arrDataIn = new object[1];
                arrDataIn[0] = "";
            }
            else
            {
                arrDataIn = (object[])pDataIN;
            }

            try
            {
                object[] arrData;

                // The out array from the service is handed back to COM as a plain object.
                int retorno = com.Generic(arrDataIn, out arrData);
                pDataOUT = arrData;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic does not reconnect: both communication and timeout errors report the
                // exception type plus the session-expired text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From here on, messages put two spaces between the exception type name and the
                // text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException naming InvalidCastException.
                object[] arrProgram = (object[])pArrPrograma;

                object[] arrData;
                com.BuscarPathProgramaArreglo(arrProgram, pStParams, pStTipUsua, pStCodUsua, out arrData);
                pDataOUT = arrData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // Returns the service's integer result unchanged; no reconnect is attempted on
                // communication or timeout errors.
                object[] arrDataIn = (object[])pDataIN;

                return com.GenerarRMT(arrDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                object[] arrDataIn = (object[])pDataIN;
                com.AsignaEmpresa(arrDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIN;

                object[] arrData;

                int retorno = com.EjecutarSQL(arrDataIn, out arrData, out pStError);
                pDataOUT = arrData;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and repeats the call once; pDataIN is cast afresh
                // because the variables from the try block are out of scope here.
                InicializaServer();
                object[] arrDataIn = (object[])pDataIN;

                object[] arrData;

                int retorno = com.EjecutarSQL(arrDataIn, out arrData, out pStError);
                pDataOUT = arrData;

                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] arrDataIn = (object[])pDataIN;

                object[] arrData;

                int retorno = com.EjecutarSQL(arrDataIn, out arrData, out pStError);
                pDataOUT = arrData;

                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message); 
            }
        }

		private void OnChannelFaulted(object sender, EventArgs e)
		{

		}

        #region IDisposable Members

        public void Dispose()
        {
            // Nothing to release when Set_Appserver was never called.
            if (com != null)
            {
                // A faulted WCF channel cannot be closed gracefully, so it is aborted; otherwise
                // Close ends the session normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        #endregion

    }
}
