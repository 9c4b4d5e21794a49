/*
 * Runs KSlJurad end to end against a JuradWcfService host that each test opens for itself. The
 * constructor starts the host and points KSlJurad at it, and Login opens a server session. Each
 * test then calls KSlJurad's members and checks the values, out arguments and COMException
 * messages it hands back. The SQLite database is static in JuradWcfService and survives host
 * restarts, so tables created by one test stay in the process for later ones, and each test uses
 * its own table name. Reiniciar aborts and reopens the host, which breaks KSlJurad's session and
 * tests how it recovers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KSlJuradWCF;
using Xunit;

namespace KSlJuradBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in server on a free loopback port and calls it through KSlJurad,
    /// created with new as the COM runtime would.
    /// </summary>
    public class KSlJuradTests : IDisposable
    {
        const string Servicio = "KSlJuradWCF";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own port.
        /// </summary>
        readonly string hostPort = "localhost:" + PuertoLibre();
        readonly KSlJurad jurad = new KSlJurad();
        ServiceHost servidor;
        /// <summary>
        /// Passed by ref as OwnerData to every AS_ call and never assigned here, so it stays null.
        /// </summary>
        object owner;

        public KSlJuradTests()
        {
            // "ADMIN" and "clave" become the static credentials that every later login is checked
            // against.
            servidor = Program.Abrir(hostPort, Servicio, "ADMIN", "clave");
            jurad.Set_Appserver(hostPort, Servicio);
        }

        public void Dispose()
        {
            // Abort closes the host at once without waiting for the open session to end.
            servidor.Abort();
        }

        /// <summary>
        /// Port 0 lets the system pick a free loopback port. The listener is stopped so the host
        /// can bind that port, though another process could take it in between.
        /// </summary>
        static int PuertoLibre()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }

        /// <summary>
        /// The new host has the same address but a fresh, not logged-in session, and it may take a
        /// different password.
        /// </summary>
        void Reiniciar(string clave)
        {
            servidor.Abort();
            servidor = Program.Abrir(hostPort, Servicio, "ADMIN", clave);
        }

        int Login(string clave, out object salida, out string error)
        {
            return jurad.ProgramLogin(new object[] { "ADMIN", clave }, out salida, out error);
        }

        void Login()
        {
            object salida;
            string error;
            Assert.Equal(0, Login("clave", out salida, out error));
        }

        /// <summary>
        /// The parametros copy is local, so whatever KSlJurad writes back to Params is discarded.
        /// </summary>
        object GetRecords(string proveedor, int cuenta, string sql, object parametros)
        {
            int registros;
            return jurad.AS_GetRecords(proveedor, cuenta, out registros, 0, sql, ref parametros, ref owner);
        }

        [Fact]
        public void ProgramLoginAceptaYRechaza()
        {
            object salida;
            string error;
            // A wrong password comes back as return code 1 and an error text, not as an exception.
            Assert.Equal(1, Login("otra", out salida, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
            Assert.Equal(0, Login("clave", out salida, out error));
            Assert.Equal(new object[] { "ADMIN" }, salida);
        }

        [Fact]
        public void EjecutarSQLConValoresYConError()
        {
            Login();
            object salida;
            string error;
            Assert.Equal(0, jurad.EjecutarSQL(new object[] { "CREATE TABLE cargo (id, nombre)" }, out salida, out error));
            jurad.EjecutarSQL(new object[] { "INSERT INTO cargo VALUES (?, ?)", 7, "Jefe" }, out salida, out error);
            Assert.Equal(0, jurad.EjecutarSQL(new object[] { "SELECT id, nombre FROM cargo WHERE id = ?", 7 }, out salida, out error));
            // Each result row arrives as its fields joined by ','. For example, 7 and "Jefe" give
            // "7,Jefe".
            Assert.Equal(new object[] { "7,Jefe" }, salida);

            // The server catches the SqliteException and reports it through the return code and
            // error text.
            Assert.Equal(1, jurad.EjecutarSQL(new object[] { "SELECT * FROM no_existe" }, out salida, out error));
            Assert.Contains("no_existe", error);
        }

        [Fact]
        public void DatosDelProveedor()
        {
            Login();
            object salida;
            string error;
            jurad.EjecutarSQL(new object[] { "CREATE TABLE empleado (id, nombre)" }, out salida, out error);
            int errores, registros;
            // The server splits the delta into two INSERTs and returns null. The test expects
            // KSlJurad to hand that back as DBNull.
            Assert.Equal(DBNull.Value, jurad.AS_ApplyUpdates("empleado", "1,Ana;2,Luis", 0, out errores, ref owner));
            Assert.Equal(0, errores);

            object parametros = DBNull.Value;
            // The server reads the whole table only when CommandText is "", so this expects
            // KSlJurad to send null as "". A Count of -1 means no limit.
            Assert.Equal("1,Ana;2,Luis", jurad.AS_GetRecords("empleado", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
            // The ids were inserted as text "1" and "2", so both pass >= "1". Count 1 then keeps
            // only the first row, "Ana".
            Assert.Equal("Ana", GetRecords("empleado", 1, "SELECT nombre FROM empleado WHERE id >= ?", "1"));

            Assert.Contains("empleado", ((string)jurad.AS_GetProviderNames()).Split(';'));
            Assert.Equal("id,nombre", jurad.AS_GetParams("empleado", ref owner));
            // The server matches the row on the text of its first column.
            Assert.Equal("2,Luis", jurad.AS_RowRequest("empleado", "2", 0, ref owner));
            Assert.Equal("a,b", jurad.AS_DataRequest("empleado", new object[] { "a", "b" }));
            // The test expects a DBNull Data argument to produce an empty string.
            Assert.Equal("", jurad.AS_DataRequest("empleado", DBNull.Value));
        }

        [Fact]
        public void AS_ExecuteEjecutaConParametro()
        {
            Login();
            object parametros = null;
            // With null Params the server binds no values. With "Ventas" it binds that one value.
            jurad.AS_Execute("", "CREATE TABLE area (nombre)", ref parametros, ref owner);
            parametros = "Ventas";
            jurad.AS_Execute("", "INSERT INTO area VALUES (?)", ref parametros, ref owner);
            // An empty CommandText makes the server read the whole table named by ProviderName.
            Assert.Equal("Ventas", GetRecords("area", -1, "", DBNull.Value));
        }

        [Fact]
        public void GenericDevuelveLoQueRecibe()
        {
            Login();
            object salida;
            Assert.Equal(2, jurad.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, salida);
            // The test expects DBNull to reach the server as one element holding "", which gives a
            // count of 1.
            Assert.Equal(1, jurad.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void BuscarFechaServidorDaLaHora()
        {
            Login();
            // Server and test run in the same process on the same clock, so one minute either way
            // covers the call time.
            Assert.InRange(jurad.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EmpresaProgramasSalidasYRMT()
        {
            Login();
            jurad.AsignaEmpresa(new object[] { "EMP1" });
            object rutas;
            jurad.BuscarPathProgramaArreglo(new object[] { "nomina", "contab" }, "", "A", "ADMIN", out rutas);
            Assert.Equal(new object[] { "EMP1/nomina.exe", "EMP1/contab.exe" }, rutas);

            TextWriter consola = Console.Out;
            StringWriter impreso = new StringWriter();
            // The server writes the program code to Console in this process, so the writer
            // captures it. The finally block restores Console even if the call throws.
            Console.SetOut(impreso);
            try
            {
                jurad.ActualizarSalidas("NOM01");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("NOM01", impreso.ToString());
            Assert.Equal(3, jurad.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            object salida;
            // Before login, the server's fault is expected to arrive as a COMException that
            // carries its message.
            Assert.Contains("Sesión no iniciada", Assert.Throws<COMException>(() => jurad.Generic(DBNull.Value, out salida)).Message);
            Login();
            // The missing table makes SQLite throw inside AS_GetRecords, and that error surfaces
            // through the fault details.
            Assert.Contains("no_existe", Assert.Throws<COMException>(() => GetRecords("no_existe", -1, "", DBNull.Value)).Message);
        }

        [Fact]
        public void TrasReiniciarReconectaYVuelveAEntrar()
        {
            Login();
            Reiniciar("clave");
            // Succeeding here needs KSlJurad to reconnect and log in again on its own after the
            // restart.
            Assert.Equal("x", GetRecords("", -1, "SELECT ?", "x"));
            Reiniciar("clave");
            object salida;
            string error;
            Assert.Equal(0, jurad.EjecutarSQL(new object[] { "SELECT 1 + ?", 1 }, out salida, out error));
            Assert.Equal(new object[] { "2" }, salida);
        }

        [Fact]
        public void TrasReiniciarSinAccesoLanzaElErrorDelServidor()
        {
            Login();
            // With the password changed, the automatic re-login fails. The failed login's error
            // text is expected as the exception message.
            Reiniciar("nueva");
            Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => GetRecords("", -1, "SELECT 1", DBNull.Value)).Message);
        }

        [Fact]
        public void GenericTrasReiniciarAvisaSesionVencida()
        {
            Login();
            Reiniciar("clave");
            object salida;
            // Unlike GetRecords and EjecutarSQL, Generic is expected to report the expired session
            // rather than reconnect.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => jurad.Generic(DBNull.Value, out salida)).Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Login();
            jurad.Dispose();
            object salida;
            // After Dispose, calls are expected to fail with a message naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => jurad.Generic(DBNull.Value, out salida)).Message);
        }
    }
}
