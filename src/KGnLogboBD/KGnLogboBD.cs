/*
 * Exposes a remote WCF service to COM callers: the Midas AppServer calls and a set of application
 * operations are forwarded through the channel held in com, and their arguments are converted
 * between COM variants and object arrays on the way. Set_Appserver must run first to build the
 * channel. ProgramLogin then stores its input so that InicializaServer can rebuild the channel and
 * log in again. Some methods do that and retry once after a communication or timeout error, while
 * others turn those errors into COMException with the inactivity text. Dispose closes or aborts
 * the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KGnLogboBD.ServiceReference;

namespace KGnLogboBD
{
    /// <summary>
    /// The fixed Guid is the COM interface identity, so changing it or reordering members breaks
    /// already registered COM clients.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("69F78D76-97B4-4415-BCF2-062681DCAA27")]
    public interface ILogboClient
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);        
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual also exposes the class members directly to COM, and the ProgId lets late-bound
    /// callers create it by name.
    /// </summary>
    [ComVisibleAttribute(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    [Guid("7093D6E6-448E-42DA-9336-3346E8F3601B")]
    [ProgId("KGnLogboBD.KGnLogbo")]
    public class KGnLogbo : ILogboClient, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service proxy, null until Set_Appserver runs; it is replaced on every reconnection.
        /// </summary>
        private IKGnLogboWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer to log in again after
        /// a reconnection.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the outputs of the replayed login and are otherwise unread here.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint kept so InicializaServer can rebuild the channel without the caller supplying
        /// it again.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// User-facing text that tells the user the inactivity time was exceeded and asks them to
        /// log in again; several handlers append it to the exception type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region APPSERVER
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come before
            // that one; otherwise a service-side fault would trigger a reconnect and retry.
            try
            {
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller gets a null variant
                // instead of a null reference.
                if (data == null)
                    return DBNull.Value;

                return data;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {

                // Rebuilds the channel and logs in again, then retries once. The retried call is
                // outside this try, so an error from it propagates as is.
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                    return DBNull.Value;

                return data;

            }
            catch (TimeoutException)
            {

                // Timeouts get the same reconnect-and-retry-once treatment as communication
                // errors.
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                    return DBNull.Value;

                return data;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string and an object array, so COM null and DBNull values are
            // normalised first.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] parameters;
            // A single non-array value is wrapped. For example, Params 5 becomes {5}, and DBNull
            // becomes "" and then {""}.
            if (Params is object[])
                parameters = (Object[])Params;
            else
            {
                parameters = new object[1];
                parameters[0] = Params;
            }

            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                // The caller's Params is reset to an empty string, and whatever the service wrote
                // back into parameters is not returned.
                Params = "";
                return data;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";

                return data;

            }
            catch (TimeoutException)
            {

                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";

                return data;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            // The cast runs before the try, so a Data value that is neither DBNull nor an object
            // array raises InvalidCastException directly rather than a COMException.
            if (!(Data is DBNull))
                datos = (Object[])Data;

            else
            {
                datos = new object[1];
                datos[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, datos);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);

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
            // AS_Execute never reconnects: every failure, including communication errors, is
            // reported as a COMException.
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
        #endregion

        /// <summary>
        /// Requires Set_Appserver and ProgramLogin to have run before, because it reuses their
        /// stored server, port and login input. A login result of 1 is treated as failure.
        /// ProgramLogin returns 0 on communication or timeout errors, so those do not throw here.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the endpoint for later reconnections and creates a fresh channel; the previous
        /// proxy in com is simply overwritten.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;

            com = new ServiceWrapper<IKGnLogboWCF>(servidor, puerto).Channel;
        }

        #region INTERFAZ

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the remote call, so the input is available for a later relogin
                // even if this call fails.
                g_data_in = p_data_in;
                object[] datos_out;
                // The COM argument must already be an object array; the service fills the output
                // array and error text.
                int Result = com.ProgramLogin((object[])p_data_in, out datos_out, out p_txtError);
                p_data_out = datos_out;
                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures are reported through the out parameters with a result of
                // 0 instead of an exception; p_data_out becomes a boxed 0 rather than an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datos;

            // DBNull input becomes {""}, so the service always receives an array.
            if (pDataIN is DBNull)
            {
                datos = new object[1];
                datos[0] = "";
            }
            else
                datos = (object[])pDataIN;

            try
            {
                object[] datos2;
                int resultado;

                resultado = com.Generic(datos, out datos2);
                pDataOUT = datos2;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnection is attempted here; communication and timeout errors both yield
                // the type name plus the inactivity message.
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
                // Here and in the following methods, the exception type name and text are
                // separated by two spaces.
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
                object[] pDataOUT2;

                // The service fills pDataOUT2, which is handed back to COM as a plain object.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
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
                // The result of the remote call is passed through unchanged. A non-array pDataIN
                // fails the cast inside the try and is reported through the general handler.
                return com.GenerarRMT((object[])pDataIN);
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
                // Same error mapping as the preceding methods, with no retry.
                com.AsignaEmpresa((object[])pDataIN);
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
                object[] datos2;
                int Result;
                
                // The remote status is returned as is, with any rows in pDataOUT and the service's
                // error text in pStError.
                Result = com.EjecutarSQL((object[])pDataIN, out datos2, out pStError);
                pDataOUT = datos2;
                
                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // EjecutarSQL, like AS_ApplyUpdates and AS_GetRecords, reconnects and retries once
                // on both communication and timeout errors.
                InicializaServer();
                object[] datos2;
                int Result;

                Result = com.EjecutarSQL((object[])pDataIN, out datos2, out pStError);
                pDataOUT = datos2;

                return Result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] datos2;
                int Result;

                Result = com.EjecutarSQL((object[])pDataIN, out datos2, out pStError);
                pDataOUT = datos2;

                return Result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        public void Dispose()
        {
            // Calling Dispose before Set_Appserver does nothing, because com is still null.
            if (com != null)
            {
                // The cast succeeds only if the proxy returned by ServiceWrapper implements
                // IClientChannel.
                IClientChannel channel = (IClientChannel)com;
                // A faulted WCF channel cannot be closed gracefully, because Close throws in that
                // state, so it is aborted instead.
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
