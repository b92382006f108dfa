// Stand-in for the Kactus application server, which can't be had: it hosts IKBiRendoWCF on
// net.tcp://127.0.0.1:<port>/KBiRendoWCF and answers each call from what it was sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiRendoBD.ServiceReference;

namespace KBiRendoServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBiRendoWCF : IKBiRendoWCF
    {
        static readonly Dictionary<string, List<object>> proveedores = new Dictionary<string, List<object>>();
        string usuario;

        static string Texto(object valor)
        {
            byte[] bytes = valor as byte[];
            return bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : Convert.ToString(valor);
        }

        void Registrar(string llamada, params object[] valores)
        {
            Console.WriteLine(llamada + "(" + string.Join(", ", valores.Select(v => v is object[] ? "{" + string.Join(", ", ((object[])v).Select(Texto)) + "}" : Texto(v))) + ")");
            if (usuario == null)
                throw new FaultException("No ha iniciado sesión: llame primero a ProgramLogin");
        }

        List<object> Proveedor(string ProviderName)
        {
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    throw new FaultException("No existe el proveedor " + ProviderName);
                return proveedores[ProviderName];
            }
        }

        int Devolver(string llamada, object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar(llamada, (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string nombre = Texto(pDataIN[0]);
            Console.WriteLine("ProgramLogin(" + nombre + ")");
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(nombre))
            {
                pStError = "Usuario vacío: ingrese un usuario";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { usuario, DateTime.Now };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    proveedores[ProviderName] = new List<object>();
                proveedores[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, CommandText, Params);
            List<object> registros = Proveedor(ProviderName);
            lock (proveedores)
            {
                object[] enviados = registros.Take(Count == -1 ? registros.Count : Count).ToArray();
                RecsOut = enviados.Length;
                return string.Join("\n", enviados.Select(Texto));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return string.Join("\n", Data.Select(Texto));
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (proveedores)
                return string.Join("\n", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            List<object> registros = Proveedor(ProviderName);
            lock (proveedores)
                return registros.Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            List<object> registros = Proveedor(ProviderName);
            lock (proveedores)
                return registros[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText);
            List<object> registros = Proveedor(ProviderName);
            lock (proveedores)
                registros.Add(CommandText);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(pStCodUsua + "/" + Texto(programa))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Devolver("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Devolver("Progreso", pDataIn, out pDataOut, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Devolver("Procesar", pDataIn, out pDataOut, out pStError);
        }

        static void Main(string[] args)
        {
            string direccion = "net.tcp://127.0.0.1:" + args[0] + "/KBiRendoWCF";
            ServiceHost host = new ServiceHost(typeof(KBiRendoWCF));
            host.AddServiceEndpoint(typeof(IKBiRendoWCF), new NetTcpBinding(SecurityMode.None), direccion);
            host.Open();
            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
