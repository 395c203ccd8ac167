/*
 * Exposes a remote WCF service to COM clients. Each IAppServer and IProgramGateway method casts
 * its variant arguments to the arrays the service contract expects, forwards the call over the
 * channel held in com, and turns WCF failures into COMException. Set_Appserver must run first to
 * build the channel and remember the endpoint. ProgramLogin records its input so that
 * InicializaServer can later rebuild the channel and replay the login. Several methods use that
 * path to reconnect and retry once after a communication error, and Dispose closes or aborts the
 * channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KNmRpr07BD.ServiceReference;
using KNmRpr07BD;
using System.ServiceModel;

namespace KNmRpr07BD
{
   
        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.AutoDual)]
        [Guid("91F1F754-B3AF-441F-9B90-C129311770A2")]
        [ProgId("KNmRpr07BD.KNmRpr07")]
        public class KNmRpr07 :IProgramGateway, IAppServer, IDisposable
        {
            /// <summary>
            /// Service proxy, null until Set_Appserver runs; calling a forwarding method earlier
            /// raises NullReferenceException, which the general catch blocks rewrap as
            /// COMException.
            /// </summary>
            IKNmRpr07WCF com;
          
            /// <summary>
            /// Session-expiry text reported instead of the exception's own message for
            /// communication and timeout failures in methods that do not retry.
            /// </summary>
            private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
            
            /// <summary>
            /// Input of the last ProgramLogin call, replayed by InicializaServer after a reconnect;
            /// it is stored even when that login failed.
            /// </summary>
            private Object g_data_in;
            /// <summary>
            /// Receives the outputs of a replayed login; nothing else reads it.
            /// </summary>
            private Object g_data_out;
            /// <summary>
            /// Receives the error text of a replayed login and becomes the COMException message
            /// when that login returns 1.
            /// </summary>
            private string g_Txterror;
            /// <summary>
            /// Endpoint saved by Set_Appserver so InicializaServer reconnects to the same host and
            /// service.
            /// </summary>
            private string g_hostPuerto;
            private string g_servicio;

          
            /// <summary>
            /// Rebuilds the channel and logs in again with the saved input. Because ProgramLogin
            /// returns 1 instead of throwing on transport errors, a failed reconnection surfaces
            /// here as a COMException carrying that error text.
            /// </summary>
            private void InicializaServer()
            {
                // A faulted WCF channel cannot be reused, so a new one is built from the saved
                // endpoint.
                Set_Appserver(g_hostPuerto, g_servicio);
                // Only a return value of 1 counts as failure; any other value lets the caller
                // continue with its retry.
                if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                {
                    throw new COMException(g_Txterror);
                }
            }

            public void Set_Appserver(string hostPuerto, string servicio)
            {
                g_hostPuerto = hostPuerto;
                g_servicio = servicio;
            // The previous channel reference is simply replaced; Dispose acts only on the one
            // current at that time.
            com = new ServiceWrapper<IKNmRpr07WCF>(hostPuerto, servicio).Channel;
        }
        #region IAppServer Members

        /// <summary>
        /// Forwards the update. On a communication or timeout error it reconnects and retries
        /// exactly once; an exception thrown by the retry inside a catch block is not caught by the
        /// sibling handlers, so it reaches the caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result;
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is mapped to DBNull.Value so the COM caller receives a null
                // variant rather than an empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException fwe)
            {
                // FaultException derives from CommunicationException, so this handler must come
                // first; a service-side fault is reported as-is and never triggers a reconnect.
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException)
            {
                object result;
                // Reconnect, then repeat the identical call once.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException)
            {
                object result;
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (Exception e)
            {

                // The type name and message are joined with no separator, e.g.
                // "System.NullReferenceExceptionObject reference not set to an instance of an
                // object.".
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the variant Params into the object[] the contract needs. An object[] passes
        /// through, DBNull becomes {""}, and any other value v becomes {v}. A null CommandText is
        /// sent as "".
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            if (CommandText == null)
                CommandText = "";
            // DBNull is swapped for "" first, so the wrapping branch below sends {""} and not
            // {DBNull}.
            if ((Params is DBNull))
                Params = "";
            Object[] arrParams;
            if (Params is Object[] && !(Params is DBNull))
                arrParams = (Object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            try
            {
                object result;
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
               
                // Params is reset to "" after every successful call, so the caller never sees the
                // contents of arrParams as returned by the service.
                Params = "";
                return result;
            }
            catch (FaultException fwe)
            {
               
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException)
            {
                object result;
                // Same once-only reconnect and retry as AS_ApplyUpdates, reusing the already
                // normalized arrParams.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                object result;
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// DBNull becomes {""}; any other value is cast to object[]. This cast sits outside the
        /// try, so a non-array argument throws InvalidCastException without the COMException
        /// wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] arrData;
            if (!(Data is DBNull))
                arrData = (Object[])Data;
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors reconnect and retry here; timeouts are reported with
                // the session-expiry text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error policy as AS_DataRequest: retry once after a communication error, session
        /// message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards OwnerData by reference so changes made by the service flow back to the COM
        /// caller; error policy as in AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is passed through uncast; error policy as in AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a communication error becomes a COMException carrying its own message,
        /// and a timeout gets the session-expiry text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
                return;
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                throw new COMException(cwe.Message);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        #endregion
        /// <summary>
        /// Transport errors do not throw. They return 1, set p_data_out to the boxed integer 0 and
        /// put the exception message in p_txtError, which lets InicializaServer turn the failure
        /// into its own COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // The input is saved before the cast, so InicializaServer replays it even if this
                // call fails.
                g_data_in = p_data_in;

                Object[] data_in = (Object[])p_data_in;
                Object[] data_out;
                int ret_val = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return ret_val;
            }
            catch (FaultException fwe)
            {

                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                p_data_out = 0;
                p_txtError = cwe.Message;
                return 1;
            }
            catch (TimeoutException toe)
            {
                p_data_out = 0;
                p_txtError = toe.Message;
                return 1;
            }
            catch (Exception e)
            {
                // Unlike the other methods, only the message is kept here, without the exception
                // type name.
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes {""}; otherwise the input must be an object[], and that cast is
        /// outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] arrDatos;
            if (pDataIN is DBNull)
            {
                arrDatos = new object[1];
                arrDatos[0] = "";
            }
            else
            {
                arrDatos = (System.Object[])pDataIN;
            }
            try
            {
                System.Object[] loArreglo;
                int loRetorno = com.Generic(arrDatos, out loArreglo);
                pDataOUT = loArreglo;
                return loRetorno;
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                // No retry here; both transport failures report the session-expiry text prefixed
                // with the exception type name.
                throw new COMException(cwe.GetType().FullName + Message);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// From here on, the type name and text are separated by two spaces, e.g.
        /// "System.TimeoutException  " followed by the session message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                throw new COMException(cwe.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// No retry on any failure; every error becomes a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                throw new COMException(cwe.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument becomes a COMException
                // starting with "System.InvalidCastException  ".
                Object[] pDatos = (System.Object[])pArrPrograma;
                System.Object[] loArrReturn;
                com.BuscarPathProgramaArreglo(pDatos, pStParams, pStTipUsua, pStCodUsua, out loArrReturn);
                pDataOUT = loArrReturn;
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                throw new COMException(cwe.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// No retry; the integer result from the service is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] arrDatos = (System.Object[])pDataIN;
                return com.GenerarRMT(arrDatos);
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                throw new COMException(cwe.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

       public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // A non-array input is reported through the general handler as an
                // InvalidCastException.
                Object[] arrDatos = (System.Object[])pDataIN;
                com.AsignaEmpresa(arrDatos);
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException cwe)
            {
                throw new COMException(cwe.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toe)
            {
                throw new COMException(toe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The only gateway method that reconnects: after a communication or timeout error it logs
        /// in again and repeats the query once, and an error in that retry escapes unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] arrDatos = (System.Object[])pDataIN;
                System.Object[] loArrReturn;
                int loRetorno = com.EjecutarSQL(arrDatos, out loArrReturn, out pStError);
                pDataOUT = loArrReturn;
                return loRetorno;
            }
            catch (FaultException fwe)
            {
                throw new COMException(fwe.Message);
            }
            catch (CommunicationException)
            {
                object[] pDatos, loArrReturn;
                InicializaServer();
                // pDataIN is cast again for the retry; it yields the same array as the first
                // attempt.
                pDatos = (System.Object[])pDataIN;
                int loRetorno = com.EjecutarSQL(pDatos, out loArrReturn, out pStError);

                pDataOUT = loArrReturn;
                return loRetorno;
            }
            catch (TimeoutException)
            {
                object[] pDatos, loArrReturn;
                InicializaServer();
                pDatos = (System.Object[])pDataIN;
               
                int loRetorno = com.EjecutarSQL(pDatos, out loArrReturn, out pStError);

                pDataOUT = loArrReturn;
                return loRetorno;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        #region IDisposable Members
        /// <summary>
        /// Releases the current channel, if one was ever created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The channel object is cast to IClientChannel only to read its state and close
                // it.
                IClientChannel channel = (IClientChannel)com;
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead; otherwise Close shuts it down gracefully.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion
    }
}
