/*
 * Exposes a WCF session service to COM callers: each public method unpacks COM variants into the
 * object[] shapes the service contract expects, forwards the call over the current channel and
 * turns .NET exceptions into COMException. Callers call Set_Appserver first, which builds the
 * channel and records the endpoint, then ProgramLogin, which records the login input. Several AS_
 * methods and EjecutarSQL react to a broken channel by calling InicializaServer, which rebuilds
 * the channel from the stored endpoint and replays the stored login, then repeat the call once.
 * Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using AppServerBridge.ServiceReference;

namespace AppServerBridge
{
    /// <summary>
    /// Lists the COM-visible operations that are not AS_ methods; the fixed Guid keeps the
    /// interface identity stable for COM clients built against it.
    /// </summary>
    [ComVisible(true), Guid("342A1EE0-06D1-4D75-A28E-BFF637899FB5")]
    public interface IAppServerClient
    {
        void Set_Appserver(string pStServer, string pStService);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes every public method of the class, including the AS_ methods that
    /// IAppServerClient lacks, to COM callers under the fixed class Guid and ProgId.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("2FFE7785-B354-4804-B3C9-5A0CFDBCD397"), ProgId("KGnLgmsiBD.KGnLgmsi")]
    public class AppServerClient : IAppServerClient, IAppServer, IDisposable
    {
        /// <summary>
        /// Current service channel; null until Set_Appserver runs, so any call before it fails with
        /// a NullReferenceException that the catch-all handlers wrap in COMException.
        /// </summary>
        private IAppServerWcf com;
        /// <summary>
        /// Login input kept by ProgramLogin so InicializaServer can log in again with the same data
        /// after rebuilding the channel.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receive the output and error text of that replayed login; only g_Txterror is read, as
        /// the message of a refused login.
        /// </summary>
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused by InicializaServer.
        /// </summary>
        private string g_server;
        private string g_service;

        /// <summary>
        /// Creates no channel; Set_Appserver does that.
        /// </summary>
        public AppServerClient()
        {
            
        }
        /// <summary>
        /// Forwards a delta to the service and maps a null result to DBNull.Value, which COM
        /// interop hands to the caller as a null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                Object loData;
                loData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loData == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return loData;
                }
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the next one: errors raised by the service itself are reported, not
                // retried.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // On a broken channel, reconnect and repeat the call once; this retry runs inside
                // the catch block, outside the try, so a second failure reaches the caller as its
                // own exception type, not as COMException.
                InicializaServer();
                Object loData;
                loData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loData == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return loData;
                }
            }
            catch (System.TimeoutException)
            {
                // Timeouts get the same single reconnect-and-retry as communication failures in
                // this method.
                InicializaServer();
                Object loData;
                loData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loData == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return loData;
                }
            }
            catch (Exception ex)
            {
                // Any other error keeps its type name, joined to the message with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // The contract takes Params as object[]: DBNull first becomes an empty string, and any
            // non-array value is then wrapped in a one-element array, so DBNull turns into {""}
            // and 5 into {5}, while an object[] passes through as is.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] larrParams;
            if (!(Params is DBNull) && Params is object[])
            {
                larrParams = (object[])Params;
            }
            else
            {
                larrParams = new object[1];
                larrParams[0] = Params;
            }
            try
            {
                Object loData;
                loData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref larrParams, ref OwnerData);
                // The caller's Params is replaced with an empty string after the call; whatever
                // the service returned through larrParams is not passed back.
                Params = "";
                return loData;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                Object loData;
                loData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref larrParams, ref OwnerData);
                Params = "";
                return loData;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                Object loData;
                loData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref larrParams, ref OwnerData);
                Params = "";
                return loData;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] larrParams;
            // Any non-DBNull Data must be an object[]; the cast runs before the try, so a wrong
            // type escapes as InvalidCastException, not COMException. DBNull is sent as a
            // one-element array holding an empty string.
            if (!(Data is DBNull))
            {
                larrParams = (object[])Data;
            }
            else
            {
                larrParams = new object[1];
                larrParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, larrParams);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, larrParams);
            }
            catch (System.TimeoutException eTime)
            {
                // A timeout is not retried here; the message is the exception type name followed
                // by the fixed inactivity text in Message, not the timeout's own text.
                throw new COMException(eTime.GetType().FullName + Message);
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures are retried after reconnecting, as in
                // AS_DataRequest, AS_GetParams and AS_RowRequest.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + Message);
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + Message);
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + Message);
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
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                // Unlike the other AS_ methods, a communication failure here is not retried; it is
                // reported with its own message.
                throw new COMException(eCommunication.Message);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        //Valida Password
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer replays exactly what the caller
                // passed; p_data_in must be an object[], or the InvalidCastException is reported
                // as COMException.
                g_data_in = p_data_in;
                object[] larrDataEntrada = (object[])p_data_in;
                object[] larrDataSalida;
                int li_retorno = com.ProgramLogin(larrDataEntrada, out larrDataSalida, out p_txtError);
                p_data_out = larrDataSalida;
                return li_retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                // Communication and timeout failures are not thrown: the method returns 0 with the
                // exception text in p_txtError and a boxed 0, not an array, in p_data_out.
                p_data_out = 0;
                p_txtError = eCommunication.Message;
                return 0;
            }
            catch (System.TimeoutException eTime)
            {
                p_data_out = 0;
                p_txtError = eTime.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// Fixed inactivity message appended to exception type names in several handlers, in place
        /// of the exception's own text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Rebuilds the channel from the stored endpoint, then logs in again with the stored input.
        /// Only a return of 1 raises COMException with the returned error text; a 0 from a
        /// communication or timeout failure inside ProgramLogin lets the caller's retry go ahead on
        /// the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        //Llama al Web Service 
        public int Generic(Object pDataIN, out Object pDataOUT)
        {

            // DBNull is sent as {""}; anything else must be object[], cast before the try so a
            // wrong type escapes as InvalidCastException.
            object[] larrDataEntrada;
            if (pDataIN is DBNull)
            {
                larrDataEntrada = new object[1];
                larrDataEntrada[0] = "";
            }
            else
            {
                larrDataEntrada = (object[])pDataIN;
            }
            try
            {
                object[] larrDataSalida;
                int li_retorno = com.Generic(larrDataEntrada, out larrDataSalida);
                pDataOUT = larrDataSalida;
                return li_retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                // Here and in the methods after it, except EjecutarSQL, nothing is retried:
                // communication failures and timeouts both become COMException with the type name
                // and the inactivity message.
                throw new COMException(eCommunication.GetType().FullName + Message);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + Message);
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
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                // From here on, type name and message are joined with two spaces.
                throw new COMException(eCommunication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + "  " + Message);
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                throw new COMException(eCommunication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]; this cast sits inside the try, so a wrong type
                // becomes COMException carrying its type name.
                object[] larrDataEntrada = (object[])pArrPrograma;
                object[] larrDataSalida;
                com.BuscarPathProgramaArreglo(larrDataEntrada, pStParams, pStTipUsua, pStCodUsua, out larrDataSalida);
                pDataOUT = larrDataSalida;
                return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                throw new COMException(eCommunication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] larrDataEntrada = (object[])pDataIN;

                int li_retorno = com.GenerarRMT(larrDataEntrada);

                return li_retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                throw new COMException(eCommunication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] larrDataEntrada = (object[])pDataIN;

                com.AsignaEmpresa(larrDataEntrada);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException eCommunication)
            {
                throw new COMException(eCommunication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException eTime)
            {
                throw new COMException(eTime.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                // Errors the service reports itself come back through pStError with the return
                // code; only exceptions go through the handlers below.
                object[] larrDataEntrada = (object[])pDataIN;
                object[] larrDataSalida;
                int li_retorno = com.EjecutarSQL(larrDataEntrada, out larrDataSalida, out pStError);

                pDataOUT = larrDataSalida;
                return li_retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects, recasts the input and repeats the call once, on both communication
                // failures and timeouts; this retry is outside the try, so a second failure
                // propagates as its own exception type.
                InicializaServer();
                object[] larrDataEntrada = (object[])pDataIN;
                object[] larrDataSalida;
                int li_retorno = com.EjecutarSQL(larrDataEntrada, out larrDataSalida, out pStError);

                pDataOUT = larrDataSalida;
                return li_retorno;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] larrDataEntrada = (object[])pDataIN;
                object[] larrDataSalida;
                int li_retorno = com.EjecutarSQL(larrDataEntrada, out larrDataSalida, out pStError);

                pDataOUT = larrDataSalida;
                return li_retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void Set_Appserver(string pStServer, string pStService)
        {
            // Stored first so InicializaServer can rebuild the same endpoint later.
            g_server = pStServer;
            g_service = pStService;
            // The new wrapper is built before the old channel is touched, so if its construction
            // throws, the current channel stays in place.
            KactusDiscovery.ServiceWrapper<IAppServerWcf> client = new KactusDiscovery.ServiceWrapper<IAppServerWcf>(pStServer, pStService);
            // This replaces the current channel, which is aborted to release it and its session.
            // Calls made before the next ProgramLogin run without a server session.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            com = client.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel throws when closed, so it is aborted; any other state is closed,
        /// which ends the session. A null channel, as before Set_Appserver, needs nothing.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {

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
