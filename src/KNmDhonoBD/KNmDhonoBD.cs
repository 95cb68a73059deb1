/*
 * Exposes a COM object that forwards each call to a WCF service channel held in com and turns
 * every failure into a COMException for the COM caller. Set_Appserver must run first, because
 * every forwarding method dereferences com. ProgramLogin stores its input so that InicializaServer
 * can later rebuild the channel from the saved server and service names and replay the same login.
 * The contract requires sessions, so a rebuilt channel starts a new session that has not logged in
 * yet. Some methods reconnect and retry once after a CommunicationException; the others only
 * report the failure.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmDhonoBD
{
    /// <summary>
    /// COM registration: AutoDual publishes a class interface usable both early-bound and
    /// late-bound, and COM clients locate the class by the fixed Guid and ProgId, so changing
    /// either breaks clients already registered against them.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4BEE4C24-6C0D-46DF-B735-1DC037B8FBB8")]
    [ProgId("KNmDhonoBD.KNmDhono")]
    public class KNmDhono : IAppServerClient, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Input of the most recent ProgramLogin call, replayed by InicializaServer; it stays null
        /// until ProgramLogin has been called.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of the replayed login; only g_Txterror is read, to build the
        /// COMException thrown when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can rebuild the channel with exactly the
        /// same server and service values.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        /// <summary>
        /// Channel proxy, null until Set_Appserver runs; Dispose closes or aborts it through
        /// IClientChannel.
        /// </summary>
        private ServiceReference.IAppServerService com;
        /// <summary>
        /// Appended after the exception's type name when a timeout or communication failure is
        /// reported; it asks the user to log in again.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objret;
            try
            {
                objret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is mapped to DBNull.Value, so the COM caller receives a Null
                // variant rather than an Empty one.
                if (objret == null) return DBNull.Value;

                return objret;
            }
            catch (FaultException ex)
            {
                // Faults raised by the service pass their message through unchanged, without the
                // type-name prefix used by the other branches.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in again, then retries once. An exception thrown
                // inside this catch block is not caught by the sibling catches, so a second
                // failure reaches the caller unwrapped.
                InicializaServer();
                objret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objret == null) return DBNull.Value;

                return objret;
            }
            catch (TimeoutException ex)
            {
                // Rebuilds the channel so the next call has a fresh session, but does not retry;
                // the caller gets the type name followed by Message.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, for example
                // "System.InvalidCastException" immediately followed by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] amContenidoArreglo;
            object objret;
            // A null CommandText becomes an empty string before it is sent.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes "", which the else branch then wraps, so DBNull reaches the service
            // as a one-element array {""}.
            if (Params is System.DBNull)
                Params = "";

            // An object[] is sent as is; any other value, for example 5, is wrapped as {5}.
            if (Params is object[] && !(Params is System.DBNull))
                amContenidoArreglo = (object[])Params;
            else
            {
                amContenidoArreglo = new object[1];
                amContenidoArreglo[0] = Params;
            }
            try
            {
                objret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref amContenidoArreglo, ref OwnerData);
                // After the call, Params is set to "", so anything the service wrote back into
                // amContenidoArreglo is not handed to the COM caller.
                Params = "";
                return objret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                objret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref amContenidoArreglo, ref OwnerData);
                Params = "";
                return objret;

            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and also retries the call
                // once.
                InicializaServer();
                objret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref amContenidoArreglo, ref OwnerData);
                Params = "";
                return objret;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] amContenidoArreglo;

            // Any non-DBNull value is cast straight to object[]. The cast sits outside the try, so
            // a scalar raises InvalidCastException directly, not a COMException.
            if (!(Data is System.DBNull))
            {
                amContenidoArreglo = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                amContenidoArreglo = new object[1];
                amContenidoArreglo[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, amContenidoArreglo);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, amContenidoArreglo);
            }
            catch (TimeoutException ex)
            {
                // A timeout here neither reconnects nor retries.
                throw new COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: a communication failure reconnects and
        /// retries once, while a timeout is only reported.
        /// </summary>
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

        /// <summary>
        /// The same reconnect-and-retry-once pattern applies; OwnerData travels by ref both ways.
        /// </summary>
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

        /// <summary>
        /// The same reconnect-and-retry-once pattern applies as in AS_GetParams.
        /// </summary>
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
        /// <summary>
        /// The service may update Params and OwnerData through ref. A communication failure is not
        /// retried here, and it is reported with its message only.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int iRetorno;
            try
            {
                // The input is stored before the call, so later reconnects replay this login even
                // if this call fails.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input is reported through the general
                // catch as a COMException.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                iRetorno = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return iRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts do not throw. They return 1 with p_data_out
                // set to 0 and the exception message as the error text, which is the same result
                // InicializaServer treats as a failed login.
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
            object[] lstrArray;

            // DBNull is sent as {""}; any other value must already be an object[], because the
            // cast happens outside the try.
            if (pDataIN is DBNull)
            {
                lstrArray = new object[1];
                lstrArray[0] = "";
            }
            else
            {
                lstrArray = (object[])pDataIN;
            }
            try
            {
                object[] odRetData;
                int iRetorno = com.Generic(lstrArray, out odRetData);
                pDataOUT = odRetData;
                return iRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // In Generic, communication failures are only reported, with no reconnect.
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

        /// <summary>
        /// Returns the server's date. This method and the ones after it separate the type name from
        /// the text with two spaces.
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

        /// <summary>
        /// Forwards pStCodProg without any retry; every failure becomes a COMException.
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
                // The cast is inside the try, so a wrong input type is reported as a COMException;
                // the out array is copied to pDataOUT only on success.
                object[] amArrPrograma = (object[])pArrPrograma;
                object[] pArrResultado;
                com.BuscarPathProgramaArreglo(amArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrResultado);
                pDataOUT = pArrResultado;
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
                // A non-array input is reported as a COMException through the general catch.
                object[] lstrArray = (object[])pDataIN;
                return com.GenerarRMT(lstrArray);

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
                // Here too a non-array input is reported as a COMException through the general
                // catch.
                object[] lstrArray = (object[])pDataIN;

                com.AsignaEmpresa(lstrArray);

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
            object[] lstrArray;
            int iRetorno;
            object[] pArrResultado;

            try
            {
                lstrArray = (object[])pDataIN;
                iRetorno = com.EjecutarSQL(lstrArray, out pArrResultado, out pStError);
                pDataOUT = pArrResultado;
                return iRetorno;
            }
            catch (FaultException faultex)
            {

                throw new COMException(faultex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again, and retries once with the same cast input; a second
                // failure propagates unwrapped.
                InicializaServer();
                lstrArray = (object[])pDataIN;
                iRetorno = com.EjecutarSQL(lstrArray, out pArrResultado, out pStError);

                pDataOUT = pArrResultado;
                return iRetorno;
            }
            catch (TimeoutException ex)
            {
                // A timeout reconnects for later calls but does not retry this one.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void Set_Appserver(string valueA, string valueB)
        {
            g_servidor = valueA;
            g_servicio = valueB;

            // Each call builds a new channel from the two names and assigns it to com, replacing
            // the previous reference.
            com = new KactusDiscovery.ServiceWrapper<KNmDhonoBD.ServiceReference.IAppServerService>(g_servidor, g_servicio).Channel;

        }

        private void InicializaServer()
        {
            // The channel must be rebuilt before the login is replayed, because ProgramLogin calls
            // through com.
            Set_Appserver(g_servidor, g_servicio);
            // A replay that returns 1, including a communication failure or timeout during the
            // replay itself, is thrown as a COMException carrying the error text. Because this
            // runs inside a caller's catch block, that exception reaches the COM client.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Support

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel throws if closed gracefully, so it is aborted instead; any
                // other state is closed normally.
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

    /// <summary>
    /// COM-visible interface holding the service-specific operations outside IAppServer, identified
    /// by a fixed Guid that COM clients depend on.
    /// </summary>
    [ComVisible(true)]
    [Guid("A779F310-D7E8-4162-8D0A-DBDA0839AFE1")]

    public interface IAppServerClient
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

}
