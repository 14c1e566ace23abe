/*
 * Exposes a COM-visible object that forwards each call to a WCF service channel, converting COM
 * variants into the object arrays the service contract expects and turning service exceptions into
 * COMException. Callers first run Set_Appserver to build the channel from host and port, then
 * ProgramLogin, whose input is kept so that a lost session can be rebuilt. On a
 * CommunicationException, and in some methods also on a TimeoutException, InicializaServer
 * recreates the channel, replays the stored login, and the request is repeated once. Where no
 * retry is made, most methods report these failures with a fixed inactivity message. Dispose
 * closes or aborts the channel.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KEd3CajhBD
{
    /// <summary>
    /// COM-visible contract for the non-provider operations; each member maps one-to-one onto the
    /// operation of the same name in the WCF service contract.
    /// </summary>
    [ComVisible(true)]
    [Guid("E12DA7C8-97E7-481B-82CE-860851BACB0D")]
    public interface IKEd3Cajh
    {
        void Set_Appserver(string host, string port);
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
    /// AutoDual exposes the class's own members to COM clients, and the ProgId lets them create it
    /// by name, so the provider methods from the inherited app-server interface are reachable as
    /// well.
    /// </summary>
    [ComVisible(true)]
    [Guid("AFD0AA11-4F4A-4BE1-9A74-E2E6318F58DE")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KEd3CajhBD.KEd3Cajh")]

    public class KEd3Cajh : IKEd3Cajh, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy to the service; null until Set_Appserver runs, and replaced whenever
        /// InicializaServer reconnects.
        /// </summary>
        private ServiceReference.IKEd3CajhWCF com;
        /// <summary>
        /// Last login input passed to ProgramLogin, kept so InicializaServer can replay the same
        /// login on a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of a replayed login; only the error text is read, to build the
        /// COMException when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Remembered by Set_Appserver so a reconnect can reach the same endpoint.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Fixed text, in Spanish, telling the user the inactivity time was exceeded and to log in
        /// again; appended to the exception type name when a channel failure is not retried.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM creation needs a parameterless constructor; until Set_Appserver runs, com is null
        /// and any call fails with a NullReferenceException, which the general catch wraps into a
        /// COMException.
        /// </summary>
        public KEd3Cajh()
        {
        }

        #region " Appserver "

        /// <summary>
        /// Rebuilds the session after a dropped channel: a new channel to the stored host and port,
        /// then the stored login data sent again. Precondition: Set_Appserver and ProgramLogin must
        /// both have run before.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // Only a result of 1 counts as failure here; ProgramLogin returns 0 when the login
            // itself hits a communication or timeout error, so that case does not throw.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw (new COMException(g_Txterror));
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The wrapper's Channel becomes the proxy every other method calls through.
            var factory = new ServiceWrapper<ServiceReference.IKEd3CajhWCF>(host, port);
            com = factory.Channel;
        }

        /// <summary>
        /// Forwards the update delta; a null result becomes DBNull.Value, which COM interop
        /// marshals as a null variant.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                Object ret1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret1 == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return ret1;
                }
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                // Reconnect and repeat once; an exception from this second call is not caught here
                // and reaches the caller as thrown.
                InicializaServer();
                Object ret2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret2 == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return ret2;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object ret3 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret3 == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return ret3;
                }
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// The service expects parameters as object[]; COM callers may pass DBNull, a single value
        /// or an array, so the value is normalized before the call.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes an empty string, which the next step wraps; for example DBNull gives
            // [""] and a single value 5 gives [5].
            if (Params is System.DBNull)
            {
                Params = "";
            }
            Object[] pParams;
            if (Params is object[])
            {
                pParams = (Object[])Params;
            }
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }

            try
            {
                Object ret1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // After a successful call the caller's Params is set to an empty string; changes
                // the service makes to pParams are not copied back.
                Params = "";
                return ret1;
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                Object ret2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return ret2;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object ret3 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return ret3;
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Data other than DBNull is cast to object[] before the try block, so a non-array value
        /// raises an InvalidCastException that is not wrapped.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] pParams;

            if (!(Data is System.DBNull))
            {
                pParams = (Object[])Data;
            }
            else
            {
                pParams = new object[1];
                pParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pParams);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pParams);
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Same reconnect-once pattern as AS_DataRequest, with no arguments to prepare.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Row and RequestType pass through unchanged; only OwnerData travels both ways.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Unlike the other provider calls, no failure here leads to a reconnect; a
        /// CommunicationException is reported with its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        #endregion

        #region " Programacion "

        /// <summary>
        /// Stores the input before the cast and call, so even a failed login replaces the data
        /// InicializaServer will replay later.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                var arrayIn = (object[])p_data_in;
                var ret = com.ProgramLogin(arrayIn, out object[] arrayOut, out p_txtError);
                p_data_out = arrayOut;
                return ret;
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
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
                throw (new COMException(ex.Message));
            }
        }

        /// <summary>
        /// DBNull input becomes the one-element array [""]; any other value must already be an
        /// object[], and that cast sits outside the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrayIn;

            if (pDataIN is System.DBNull)
            {
                arrayIn = new object[1];
                arrayIn[0] = "";
            }
            else
            {
                arrayIn = (object[])pDataIN;
            }
            try
            {
                var ret = com.Generic(arrayIn, out object[] arrayOut);
                pDataOUT = arrayOut;
                return ret;
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Returns the server's date and time; every failure becomes a COMException, and channel
        /// failures use the inactivity message separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// Pass-through with no reconnect; the two-space separator is used in the wrapped messages
        /// from here down.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// The cast of pArrPrograma sits inside the try block, so a non-array argument ends as a
        /// COMException through the general catch.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                var arrayIn = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(arrayIn, pStParams, pStTipUsua, pStCodUsua, out object[] arrayOut);
                pDataOUT = arrayOut;
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// Forwards the array and returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                var arrayIn = (object[])pDataIN;
                return com.GenerarRMT(arrayIn);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// Casts the input to object[] and forwards it; no result, and channel failures are not
        /// retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                var arrayIn = (object[])pDataIN;
                com.AsignaEmpresa(arrayIn);
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        /// <summary>
        /// Only method in this group that reconnects: both communication and timeout failures
        /// rebuild the session and repeat the query once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                var arrayIn = (object[])pDataIN;
                var ret = com.EjecutarSQL(arrayIn, out object[] arrayOut, out pStError);
                pDataOUT = arrayOut;
                return ret;
            }
            catch (FaultException ex)
            {
                throw (new COMException(ex.Message));
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The input is cast again because the variable from the try block is out of scope
                // in the catch; the out parameters are set by the repeated call.
                var arrayIn = (object[])pDataIN;
                var ret = com.EjecutarSQL(arrayIn, out object[] arrayOut, out pStError);
                pDataOUT = arrayOut;
                return ret;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                var arrayIn = (object[])pDataIN;
                var ret = com.EjecutarSQL(arrayIn, out object[] arrayOut, out pStError);
                pDataOUT = arrayOut;
                return ret;
            }
            catch (Exception ex)
            {
                throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
            }
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; in any other
        /// state it is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    }
}
