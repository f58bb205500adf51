// Stand-in del servidor de aplicaciones de Kactus (el servicio IKGnLogboWCF), que no se puede tener aquí.
// "mono KGnLogboWCF.exe PUERTO" aloja el contrato en net.tcp://localhost:PUERTO/KGnLogboWCF, una instancia por sesión,
// y escribe una línea por llamada. Sus datos: una base SQLite en memoria, vacía al iniciar y compartida por todas las sesiones.
// Acepta a cualquier usuario no vacío (sin contraseñas). Los paquetes de datos AS_ son byte[]: un DataTable escrito con
// WriteXml en XmlWriteMode.WriteSchema; el delta y los errores de AS_ApplyUpdates, en XmlWriteMode.DiffGram.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Mono.Data.Sqlite;
using KGnLogboBD.ServiceReference;

namespace KGnLogboWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KGnLogboWCF : IKGnLogboWCF
    {
        private static SqliteConnection conexion;
        private string usuario;
        private string empresa;

        public static void Main(string[] args)
        {
            conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            ServiceHost host = new ServiceHost(typeof(KGnLogboWCF));
            host.AddServiceEndpoint(typeof(IKGnLogboWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/KGnLogboWCF");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            Console.WriteLine("KGnLogboWCF escuchando en net.tcp://localhost:" + args[0] + "/KGnLogboWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Llamada(string operacion, params object[] valores)
        {
            Console.WriteLine(operacion + " " + Texto(valores) + " usuario=" + usuario + " empresa=" + empresa);
            if (usuario == null && operacion != "ProgramLogin")
                throw new FaultException("Sesión no iniciada");
        }

        private static string Texto(object valor)
        {
            if (valor is byte[])
                return "byte[" + ((byte[])valor).Length + "]";
            if (valor is object[])
                return "{" + string.Join(", ", ((object[])valor).Select(Texto)) + "}";
            return valor == null ? "null" : valor.ToString();
        }

        private static DataTable Consulta(string sql)
        {
            DataTable tabla = new DataTable("Datos");
            lock (conexion)
                new SqliteDataAdapter(sql, conexion).Fill(tabla);
            return tabla;
        }

        private static SqliteDataAdapter Adaptador(string proveedor)
        {
            return new SqliteDataAdapter("SELECT * FROM " + proveedor, conexion);
        }

        private static DataTable Proveedor(string proveedor)
        {
            DataTable tabla = new DataTable(proveedor);
            lock (conexion)
                Adaptador(proveedor).FillSchema(tabla, SchemaType.Source);
            return tabla;
        }

        private static byte[] Paquete(DataTable tabla, XmlWriteMode modo = XmlWriteMode.WriteSchema)
        {
            MemoryStream flujo = new MemoryStream();
            tabla.WriteXml(flujo, modo);
            return flujo.ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", pDataIN);
            string nombre = pDataIN == null || pDataIN.Length == 0 ? "" : Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (nombre == "")
            {
                pStError = "Usuario no informado, ingrese un usuario";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { usuario, DateTime.Now };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            string parametros = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe" + parametros)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            pDataOUT = new object[0];
            pStError = "";
            try
            {
                DataTable tabla = Consulta(Convert.ToString(pDataIN[0]));
                pDataOUT = tabla.Rows.Cast<DataRow>().Select(fila => (object)fila.ItemArray.Select(v => v is DBNull ? null : v).ToArray()).ToArray();
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            DataTable tabla = Consulta(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText);
            while (Count >= 0 && tabla.Rows.Count > Count)
                tabla.Rows.RemoveAt(Count);
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            DataTable tabla = Proveedor(ProviderName);
            tabla.ReadXml(new MemoryStream((byte[])Delta));
            SqliteDataAdapter adaptador = Adaptador(ProviderName);
            new SqliteCommandBuilder(adaptador);
            adaptador.ContinueUpdateOnError = true;
            lock (conexion)
                adaptador.Update(tabla);
            DataRow[] fallidas = tabla.GetErrors();
            ErrorCount = fallidas.Length;
            if (ErrorCount == 0)
                return null;
            DataTable errores = tabla.Clone();
            foreach (DataRow fila in fallidas)
                errores.ImportRow(fila);
            return Paquete(errores, XmlWriteMode.DiffGram);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            return Paquete(Consulta("SELECT name FROM sqlite_master WHERE type = 'table'"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName);
            return Paquete(Proveedor(ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType);
            DataTable tabla = Proveedor(ProviderName);
            lock (conexion)
                Adaptador(ProviderName).Fill(tabla);
            DataTable fila = tabla.Clone();
            DataRow encontrada = tabla.Rows.Find(Row);
            if (encontrada != null)
                fila.ImportRow(encontrada);
            return Paquete(fila);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            string sql = Convert.ToString(Data[0]);
            if (sql == "")
                return null;
            lock (conexion)
            {
                object valor = new SqliteCommand(sql, conexion).ExecuteScalar();
                return valor is DBNull ? null : valor;
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params);
            Consulta(CommandText);
        }
    }
}
