using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace KGnLogboBD.Tests
{
    /// <summary>
    /// The collection name makes xUnit inject the single ServidorFixture declared by
    /// ServidorCollection, and tests in one collection do not run in parallel.
    /// </summary>
    [Collection("Servidor")]
    public class KGnLogboTests
    {
        private readonly ServidorFixture servidor;

        public KGnLogboTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// No columns are defined first, so this only works on packets that carry their schema; an
        /// AS_GetParams packet gives columns and no rows.
        /// </summary>
        private static DataTable Tabla(object paquete)
        {
            DataTable tabla = new DataTable();
            tabla.ReadXml(new MemoryStream((byte[])paquete));
            return tabla;
        }

        [Fact]
        public void ProgramLogin_AceptaUnUsuarioYRechazaElVacio()
        {
            KGnLogbo cliente = new KGnLogbo();
            cliente.Set_Appserver("localhost", servidor.Puerto);
            object datos;
            string error;

            // An empty user returns 1 with a message; the same client can still log in afterwards.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.NotEmpty(error);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);
            cliente.Dispose();
        }

        [Fact]
        public void BuscarFechaServidor_DaLaFechaDelServidor()
        {
            KGnLogbo cliente = servidor.Cliente();

            // Server and tests run on the same machine, so a one-minute window on either side only
            // has to absorb the call delay.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            cliente.Dispose();
        }

        [Fact]
        public void EjecutarSQL_DevuelveLasFilasOElErrorDeSQLite()
        {
            KGnLogbo cliente = servidor.Cliente();
            object filas;
            string error;

            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "CREATE TABLE sql_prueba (id INTEGER PRIMARY KEY, nombre TEXT)" }, out filas, out error));
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "INSERT INTO sql_prueba VALUES (1, 'Ana'), (2, 'Luis')" }, out filas, out error));
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT id, nombre FROM sql_prueba ORDER BY id" }, out filas, out error));
            // SQLite integers come back as long, which is why the rows compare against 1L and 2L
            // rather than 1 and 2.
            Assert.Equal(new object[] { new object[] { 1L, "Ana" }, new object[] { 2L, "Luis" } }, (object[])filas);

            // The misspelled keyword makes SQLite fail, so the call returns 1 and error carries
            // SQLite's own message.
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELEC 1" }, out filas, out error));
            Assert.Contains("syntax error", error);
            cliente.Dispose();
        }

        [Fact]
        public void Generic_EnviaDBNullComoVacioYDevuelveLosDatos()
        {
            KGnLogbo cliente = servidor.Cliente();
            object datos;

            Assert.Equal(0, cliente.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
            Assert.Equal(0, cliente.Generic(new object[] { "a", 7 }, out datos));
            Assert.Equal(new object[] { "a", 7 }, (object[])datos);
            cliente.Dispose();
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaUnaRutaPorPrograma()
        {
            KGnLogbo cliente = servidor.Cliente();
            object rutas;

            cliente.BuscarPathProgramaArreglo(new object[] { "nomina", "personal" }, "-e 1", "A", "ana", out rutas);
            Assert.Equal(new object[] { "nomina.exe -e 1", "personal.exe -e 1" }, (object[])rutas);
            cliente.Dispose();
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LlegaronAlServidor()
        {
            KGnLogbo cliente = servidor.Cliente();

            cliente.ActualizarSalidas("PRG_SALIDA");
            cliente.AsignaEmpresa(new object[] { "EMP_ASIGNADA" });
            // The server logs the operation name and then its arguments, with the argument array
            // in braces, so the one string argument appears as {PRG_SALIDA}.
            Assert.True(servidor.Imprimio("ActualizarSalidas {PRG_SALIDA}"));
            Assert.True(servidor.Imprimio("AsignaEmpresa {EMP_ASIGNADA}"));
            cliente.Dispose();
        }

        [Fact]
        public void GenerarRMT_DaLaCuentaDeLosDatos()
        {
            KGnLogbo cliente = servidor.Cliente();

            Assert.Equal(3, cliente.GenerarRMT(new object[] { "a", "b", "c" }));
            cliente.Dispose();
        }

        [Fact]
        public void AppServer_EscribeYLeeUnProveedor()
        {
            KGnLogbo cliente = servidor.Cliente();
            IAppServer appServer = cliente;
            object parametros = "";
            object owner = null;
            int errores;
            int registros;

            appServer.AS_Execute("as_prueba", "CREATE TABLE as_prueba (id INTEGER PRIMARY KEY, nombre TEXT)", ref parametros, ref owner);
            DataTable delta = new DataTable("as_prueba");
            delta.Columns.Add("id", typeof(long));
            delta.Columns.Add("nombre", typeof(string));
            delta.Rows.Add(1L, "Ana");
            delta.Rows.Add(2L, "Luis");
            MemoryStream flujo = new MemoryStream();
            // The rows were only added and never accepted, so the DiffGram marks them as inserts
            // for the adapter.
            delta.WriteXml(flujo, XmlWriteMode.DiffGram);
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("as_prueba", flujo.ToArray(), -1, out errores, ref owner));
            Assert.Equal(0, errores);
            DataTable fallidas = delta.Clone();
            // Applying the same delta again repeats the primary keys 1 and 2, so both inserts fail
            // and come back in a DiffGram; reading it into a clone of delta supplies the schema.
            fallidas.ReadXml(new MemoryStream((byte[])appServer.AS_ApplyUpdates("as_prueba", flujo.ToArray(), -1, out errores, ref owner)));
            Assert.Equal(2, errores);
            Assert.Equal(2, fallidas.Rows.Count);

            parametros = DBNull.Value;
            DataTable registrosLeidos = Tabla(appServer.AS_GetRecords("as_prueba", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(2, registros);
            Assert.Equal(new[] { "Ana", "Luis" }, registrosLeidos.Rows.Cast<DataRow>().Select(f => (string)f["nombre"]));
            // The DBNull.Value passed in Params comes back as an empty string.
            Assert.Equal("", parametros);

            Assert.Contains("as_prueba", Tabla(appServer.AS_GetProviderNames()).Rows.Cast<DataRow>().Select(f => (string)f[0]));
            DataTable columnas = Tabla(appServer.AS_GetParams("as_prueba", ref owner));
            Assert.Equal(new[] { "id", "nombre" }, columnas.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Empty(columnas.Rows);
            // 2L is looked up as the table's primary key, so the single row returned is Luis's.
            Assert.Equal("Luis", Tabla(appServer.AS_RowRequest("as_prueba", 2L, 0, ref owner)).Rows[0]["nombre"]);
            // The scalar SQLite returns for COUNT(*) is a long.
            Assert.Equal(2L, appServer.AS_DataRequest("as_prueba", new object[] { "SELECT COUNT(*) FROM as_prueba" }));
            Assert.Null(appServer.AS_DataRequest("as_prueba", DBNull.Value));
            cliente.Dispose();
        }

        [Fact]
        public void SinProgramLogin_ElErrorDelServidorLlegaComoCOMException()
        {
            KGnLogbo cliente = new KGnLogbo();
            cliente.Set_Appserver("localhost", servidor.Puerto);

            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => cliente.BuscarFechaServidor()).Message);
            cliente.Dispose();
        }

        [Fact]
        public void TrasDispose_UnaLlamadaTerminaEnCOMException()
        {
            KGnLogbo cliente = servidor.Cliente();
            cliente.Dispose();

            // After Dispose, any further call ends in a COMException.
            Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { "a" }));
        }
    }
}
