// Stand-in for the Kactus application server: a net.tcp ServiceHost for IKEd3CajhWCF that works out
// each answer from the request, so that KEd3Cajh, the example and the tests have a server to talk to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KEd3CajhBD.ServiceReference;

namespace KEd3CajhWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KEd3CajhWCF : IKEd3CajhWCF
    {
        public static readonly List<string> Salidas = new List<string>();
        public static object[] Empresa;

        private string usuario;
        private readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();

        private void ValidarSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("No hay una sesión iniciada, ingrese con ProgramLogin");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(user))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave inválidos";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            object datos;
            if (!proveedores.TryGetValue(ProviderName, out datos))
            {
                datos = Encoding.UTF8.GetBytes(CommandText + "(" + string.Join(",", Params) + ")");
            }
            RecsOut = 1;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return ProviderName + ":" + Row + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            Params = ProviderName + ":" + CommandText + ":" + Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            lock (Salidas)
            {
                Salidas.Add(pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            Empresa = pDataIN;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            var sql = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(sql))
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = new object[] { "Ejecutado: " + sql };
            pStError = "";
            return 0;
        }
    }

    public static class Program
    {
        public static ServiceHost AbrirServidor(string port)
        {
            var host = new ServiceHost(typeof(KEd3CajhWCF));
            host.AddServiceEndpoint(typeof(IKEd3CajhWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + typeof(IKEd3CajhWCF).Name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            AbrirServidor(args[0]);
            Console.WriteLine("Servidor de aplicaciones escuchando en el puerto " + args[0] + ", deténgalo con Ctrl+C");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
