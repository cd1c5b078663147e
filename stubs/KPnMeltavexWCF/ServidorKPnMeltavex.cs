// Stand-in sencillo del servidor de aplicaciones de Kactus, que no se puede tener aquí.
// Sin base de datos ni lógica de Kactus: cada respuesta se calcula con la entrada de la llamada,
// el usuario que la sesión ingresó y la empresa que se le asignó.
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KPnMeltavexBD.ServiceReference;

namespace KPnMeltavexWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKPnMeltavex : IKPnMeltavexWCF
    {
        static readonly string[] Proveedores = { "dspEmpleados", "dspNomina" };

        String usuario = "";
        String empresa = "";

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKPnMeltavex), new Uri("net.tcp://localhost:" + puerto + "/"));
            host.AddServiceEndpoint(typeof(IKPnMeltavexWCF), new NetTcpBinding(SecurityMode.Transport), "");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Servidor KPnMeltavexWCF escuchando en net.tcp://localhost:{0}/", args[0]);
            while (Console.In.ReadLine() != null)
            {
            }
            host.Close();
        }

        static string Texto(object valor)
        {
            if (valor is byte[])
                return Encoding.UTF8.GetString((byte[])valor);
            if (valor is object[])
                return String.Join(",", ((object[])valor).Select(Texto));
            return Convert.ToString(valor);
        }

        static string Elemento(object[] datos, int indice)
        {
            return datos != null && datos.Length > indice ? Texto(datos[indice]) : "";
        }

        static void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine("{0}({1})", operacion, Texto(argumentos));
        }

        byte[] Paquete(params object[] partes)
        {
            return Encoding.UTF8.GetBytes(Texto(partes) + "," + usuario);
        }

        static void ValidarProveedor(string ProviderName)
        {
            if (!Proveedores.Contains(ProviderName))
                throw new FaultException("El proveedor " + ProviderName + " no existe");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ValidarProveedor(ProviderName);
            ErrorCount = Texto(Delta) == "" ? 1 : 0;
            OwnerData = Paquete(ProviderName, OwnerData);
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            ValidarProveedor(ProviderName);
            string comando = CommandText.Length == 0 ? "select * from " + ProviderName : CommandText;
            object respuesta = Paquete(ProviderName, comando, Params);
            RecsOut = Params.Length;
            Params = new object[] { respuesta };
            OwnerData = Paquete(ProviderName, OwnerData);
            return respuesta;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            ValidarProveedor(ProviderName);
            return Paquete(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return String.Join(",", Proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            ValidarProveedor(ProviderName);
            OwnerData = Paquete(ProviderName, OwnerData);
            return Paquete(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            ValidarProveedor(ProviderName);
            OwnerData = Paquete(ProviderName, OwnerData);
            return Paquete(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            ValidarProveedor(ProviderName);
            Params = Paquete(CommandText, Params);
            OwnerData = Paquete(ProviderName, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            if (Elemento(pDataIN, 0) == "" || Elemento(pDataIN, 1) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = Elemento(pDataIN, 0);
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            if (Elemento(pDataIN, 0) == "")
                throw new FaultException("El nombre del método está vacío");
            pDataOUT = pDataIN.Concat(new object[] { usuario, empresa }).ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
            if (String.IsNullOrEmpty(pStCodProg))
                throw new FaultException("El código del programa está vacío");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + Texto(p) + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Sum(d => Texto(d).Length);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            empresa = Elemento(pDataIN, 0);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            if (Elemento(pDataIN, 0) == "")
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = pDataIN.Concat(new object[] { usuario, empresa }).ToArray();
            pStError = "";
            return 0;
        }
    }
}
