// Stand-in for the app server that KBiCarprBD calls, which can't be had here. It hosts the
// library's contract IKBiCarprWCF over net.tcp at net.tcp://HOST:PORT/IKBiCarprWCF, one service
// instance a session, prints a line for each call that it serves, and answers from what it
// receives and from the session's login and company. Run: mono AppServer.exe HOST PORT
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiCarprBD.ServiceReference;

namespace AppServer
{
    // Mono's WCF sends a thrown FaultException's message to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Session : IKBiCarprWCF
    {
        private string user;
        private string company;

        static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(Session));
            host.AddServiceEndpoint(typeof(IKBiCarprWCF), new NetTcpBinding(SecurityMode.None),
                string.Format("net.tcp://{0}:{1}/{2}", args[0], args[1], typeof(IKBiCarprWCF).Name));
            host.Open();
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Item(object[] values, int index)
        {
            return values != null && values.Length > index && values[index] != null ? values[index].ToString() : "";
        }

        private static string Show(object value)
        {
            var items = value as object[];
            return items != null ? string.Join("|", items) : value == null ? "null" : value.ToString();
        }

        private static object[] Echo(object[] values, string answer)
        {
            return (values ?? new object[0]).Concat(new object[] { answer }).ToArray();
        }

        // The one-string answer of a call: its name, the values received and the session's state.
        private string Answer(string call, params object[] values)
        {
            if (user == null)
            {
                throw new FaultException(call + ": there is no login on this session");
            }
            string answer = call + "(" + string.Join(", ", values.Select(Show)) + ") user=" + user + " company=" + company;
            Console.WriteLine(answer);
            return answer;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (Item(pDataIN, 0) == "" || Item(pDataIN, 1) == "")
            {
                pStError = "ProgramLogin: user and password are required";
                Console.WriteLine(pStError);
                return 1;
            }
            user = Item(pDataIN, 0);
            pDataOUT = new object[] { user };
            pStError = "";
            Console.WriteLine("ProgramLogin: " + user);
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string answer = Answer("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            OwnerData = answer;
            ErrorCount = Show(Delta) == "" ? 1 : 0;
            return ErrorCount == 0 ? null : answer;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string answer = Answer("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            OwnerData = answer;
            return answer;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Answer("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Answer("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = Answer("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = Answer("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return OwnerData;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Answer("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = OwnerData;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Echo(pDataIN, Answer("Generic", (object)pDataIN));
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Answer("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Answer("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Echo(pArrPrograma, Answer("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Answer("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Answer("AsignaEmpresa", (object)pDataIN);
            company = Item(pDataIN, 0);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string answer = Answer("EjecutarSQL", (object)pDataIN);
            if (Item(pDataIN, 0) == "")
            {
                pDataOUT = new object[0];
                pStError = "EjecutarSQL: the SQL statement is empty";
                return 1;
            }
            pDataOUT = Echo(pDataIN, answer);
            pStError = "";
            return 0;
        }
    }
}
