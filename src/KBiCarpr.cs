/*
 * Forwards each call from a COM client to a WCF service channel held in com, turning service
 * failures into COMException. A client calls Set_Appserver first to build the channel from two
 * values, then ProgramLogin, whose input is kept in this instance so the session can be rebuilt
 * later. After a CommunicationException, six of the seven AS_ methods and EjecutarSQL call
 * InicializaServer, which rebuilds the channel and replays the stored login, and then repeat the
 * call once. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL do the same after a TimeoutException.
 * All other methods report every failure straight away, and Dispose closes the channel, or aborts
 * it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiCarprBD
{
    /// <summary>
    /// The object-typed parameters receive COM variants. The implementing class casts them to
    /// object[] where the service contract needs arrays.
    /// </summary>
    [Guid("516EC9C3-4AA7-490A-89A1-087CEA17F67B")]
    [ComVisible(true)]
    public interface IKBiCarpr
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,
            string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual also generates a class interface for COM besides IKBiCarpr and Midas.IAppServer.
    /// One instance holds one channel and one set of login data, and every method shares them.
    /// </summary>
    [Guid("88922B72-6B99-410D-A8EB-08262DFEEF3A")]
    [ProgId("KBiCarprBD.KBiCarpr")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KBiCarpr: IKBiCarpr, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed text asking the user to log in again after inactivity. Several catch blocks append
        /// it after the exception type name in place of the exception's own message.
        /// </summary>
        readonly string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Stays null until Set_Appserver runs. Before that, any call on it throws a
        /// NullReferenceException, which the last handler of each method wraps as a COMException.
        /// </summary>
        private ServiceReference.IKBiCarprWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call. InicializaServer sends it again to reopen the
        /// session.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login that InicializaServer replays. Only the
        /// error text is used, as the message of the COMException thrown when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        
        
        #region Appserver

        /********************APP WEBSERVICE***************************/
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors,  out Int32 ErrorCount, ref Object OwnerData)
        {
            object r;
            try
            {
                r= com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than an empty one.
                if (r == null)
                {
                    r = System.DBNull.Value;
                }

                return r;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // before the next one. A fault reported by the service is passed on with its own
                // message and does not trigger a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
               // Rebuild the channel, log in again, then repeat the call once. An exception from
               // this second call is not caught by the sibling handlers below, so it leaves the
               // method as it is rather than as a COMException built here.
               InicializaServer();

                r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r == null)
                {
                    r = System.DBNull.Value;
                }

                return r;
            }
            catch (System.TimeoutException ex)
            {
               // TimeoutException is not a CommunicationException, so it needs its own handler.
               // Here it gets the same reconnect and single retry.
               InicializaServer();

                r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r == null)
                {
                    r = System.DBNull.Value;
                }

                return r;
            }
            catch (System.Exception ex)
            {
                // The type name is joined directly to the message with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }



        }
        public Object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, 
ref Object Params, ref Object OwnerData)
        {
             // A null CommandText is sent as an empty string.
             if (CommandText == null)
            {
                CommandText = "";
            }
            // Params is normalised to an array for the contract. DBNull gives { "" }, a single
            // value 5 gives { 5 }, and an object[] passes through unchanged.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] param;
            if (Params is object[])
            {
                param = (object[])Params;
            }
            else
            {
                param = new object[1];
                param[0] = Params;
            }
        
            try
            {
                // param travels by ref, but its returned contents are not copied back. After each
                // successful call the caller's Params is replaced with an empty string.
                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return r;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return valor;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();

                object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return valor;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Only DBNull is replaced, by { "" }. Any other value is cast to object[], and a null Data
        /// passes through as a null array. The cast sits outside the try, so a non-array argument
        /// raises InvalidCastException unwrapped.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] arrData;

            if (!(Data is System.DBNull))
            {
                arrData = (object[])Data;
            } 
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Only a communication error is retried here. A timeout is reported with the type
                // name followed by the fixed Message text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException ex)
            {
               throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }


        }
        public Object AS_GetProviderNames()
        {

            try
            {
                // Same error mapping as AS_DataRequest: reconnect and retry once on a
                // communication error, fixed Message text on a timeout.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetParams(string ProviderName, ref Object OwnerData)
        {   
            try
            {
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }
            
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {

            try
            {
                // Row is passed through as received, with no DBNull or array conversion.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }
        public void AS_Execute(String ProviderName,String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                // No reconnect happens here. A communication error is rethrown with its message
                // and the channel is left as it is.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }


        }

        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Called only from catch blocks. It relies on Set_Appserver and ProgramLogin having run
        /// earlier in this instance, because it reuses their stored values. A COMException it
        /// throws is not caught by the handler that called it.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_valueA, g_valueB);

            // A return of 1 is treated as a failed login here. A communication error or timeout
            // inside ProgramLogin also returns 1, so no retry runs without a session.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) 
            {
                // The error text returned by the replayed login becomes the message, and the call
                // that triggered the reconnect is not repeated.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
            
        }


        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored before the channel is built, so they remain set even if
            // creating the wrapper throws.
            g_valueA = valueA;
            g_valueB = valueB;

            // Each call replaces com with a new channel built from the two values, and aborts the
            // previous channel so that its connection is released. These values are also kept so
            // that reconnects reuse the same endpoint.
            var wrapper = new KactusDiscovery.ServiceWrapper<KBiCarprBD.ServiceReference.IKBiCarprWCF>(valueA, valueB);

            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            com = wrapper.Channel;
        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, so a later reconnect replays it even when
                // this login fails or returns an error code.
                g_data_in = p_data_in;
                // The input must be an object[]. Any other type throws InvalidCastException, which
                // the last handler wraps as a COMException carrying only its message.
                var pDataIN = (object[]) p_data_in;
                
                object[] pDataOUT;
                int iReturn = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return iReturn;
            } 
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            } 
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication failures and timeouts do not throw here. They return 1, put the
                // exception text in p_txtError and a boxed integer 0 in p_data_out, which is the
                // value InicializaServer checks for.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            } 
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            } 
            catch (System.Exception ex)
            {
                // Unlike most handlers in this class, only the message is kept, without the type
                // name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametro;

            // DBNull becomes { "" }, and any other value must already be an object[]. The cast is
            // outside the try, so a wrong type is not wrapped as COMException.
            if (pDataIN is System.DBNull)
            {
                parametro = new object[1];
                parametro[0] = "";

            } 
            else
            {
                parametro = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUTValue;
                int iReturn = com.Generic(parametro, out pDataOUTValue);
                // pDataOUT is set only on success. Every catch path throws, so callers never see a
                // partial result.
                pDataOUT = pDataOUTValue;
                return iReturn;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic never reconnects. Both network failures report the type name followed
                // directly by the fixed Message text, e.g. "System.TimeoutException" immediately
                // followed by that sentence.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // From this method on, the type name and the text are separated by two spaces.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // A void call with no retry. Any failure, including a lost session, reaches the
                // caller as a COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Here the cast is inside the try, so a non-array argument ends as a COMException
                // with its type name and message. GenerarRMT, AsignaEmpresa and EjecutarSQL cast
                // the same way.
                var pArrProgramas = (object[])pArrPrograma;
                object[] pDataOUTValue;
                com.BuscarPathProgramaArreglo(pArrProgramas , pStParams, pStTipUsua, pStCodUsua, out pDataOUTValue);
                pDataOUT = pDataOUTValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] parametro = (object[])pDataIN;
                // The integer returned by the service is passed through unchanged.
                return com.GenerarRMT( parametro);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                var parametro = (object[])pDataIN;
                // A void call like ActualizarSalidas: no retry on network failures, only the fixed
                // Message text.
                com.AsignaEmpresa( parametro);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] parametro = (object[])pDataIN;
                object[] pDataOUTValue;
                // pStError is filled by the service. The int result is returned unchanged and not
                // interpreted here.
                int iReturn = com.EjecutarSQL( parametro, out pDataOUTValue, out pStError);
                pDataOUT = pDataOUTValue;

       
                return iReturn; 
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnect, then run the call once more. pDataIN is cast again because parametro
                // from the try block is not in scope in this handler.
                InicializaServer();

                var parametro = (object[])pDataIN;
                object[] pDataOUTValue;
                int iReturn = com.EjecutarSQL( parametro, out pDataOUTValue, out pStError);
                pDataOUT = pDataOUTValue;

       
                return iReturn; 
            }
            catch (System.TimeoutException ex)
            {
                // Same reconnect and single retry for a timeout, so a slow call can reach the
                // service twice.
                InicializaServer();

                var parametro = (object[])pDataIN;
                object[] pDataOUTValue;
                int iReturn = com.EjecutarSQL( parametro, out pDataOUTValue, out pStError);
                pDataOUT = pDataOUTValue;

       
                return iReturn; 
            }
            catch (System.Exception ex)
            {
                // Two spaces separate the type name from the message, matching the other non-AS
                // methods below Generic.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region LOG
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted and any other is
        /// closed normally. com keeps its reference after this.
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
        #endregion
    }

}
