// Part of the stand-in application server (see Program.cs). A data packet is text: records
// separated by ';', fields by ','.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KSlJuradBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KSlJuradWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class JuradWcfService : IJuradWcfService
    {
        public static string Usuario;
        public static string Clave;

        /// <summary>
        /// One in-memory database shared by every session, used under a lock.
        /// </summary>
        static readonly SqliteConnection Db = AbrirBase();

        bool logueado;
        string empresa = "";

        static SqliteConnection AbrirBase()
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            return db;
        }

        void Sesion()
        {
            if (!logueado) throw new FaultException("Sesión no iniciada");
        }

        /// <summary>
        /// Runs sql with valores bound in order to its '?' placeholders and returns the fields of
        /// each result row.
        /// </summary>
        static List<object[]> Ejecutar(string sql, IEnumerable<object> valores)
        {
            lock (Db)
            using (SqliteCommand cmd = Db.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (object valor in valores) cmd.Parameters.Add(new SqliteParameter { Value = valor });
                List<object[]> filas = new List<object[]>();
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        object[] campos = new object[r.FieldCount];
                        r.GetValues(campos);
                        filas.Add(campos);
                    }
                }
                return filas;
            }
        }

        static string Tabla(string nombre)
        {
            return "\"" + nombre.Replace("\"", "\"\"") + "\"";
        }

        static List<object[]> LeerTabla(string tabla)
        {
            return Ejecutar("SELECT * FROM " + Tabla(tabla), new object[0]);
        }

        static string Registro(object[] campos)
        {
            return string.Join(",", campos);
        }

        static string Paquete(IEnumerable<object[]> filas)
        {
            return string.Join(";", filas.Select(Registro));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            logueado = Usuario.Equals(pDataIN[0]) && Clave.Equals(pDataIN[1]);
            pDataOUT = logueado ? new object[] { Usuario } : new object[0];
            pStError = logueado ? "" : "Usuario o clave incorrectos";
            return logueado ? 0 : 1;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            try
            {
                pDataOUT = Ejecutar((string)pDataIN[0], pDataIN.Skip(1)).Select(Registro).ToArray<object>();
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            List<object[]> filas = CommandText != "" ? Ejecutar(CommandText, Params) : LeerTabla(ProviderName);
            if (Count != -1) filas = filas.Take(Count).ToList();
            RecsOut = filas.Count;
            return Paquete(filas);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            foreach (string registro in ((string)Delta).Split(';'))
            {
                string[] campos = registro.Split(',');
                Ejecutar("INSERT INTO " + Tabla(ProviderName) + " VALUES (" + string.Join(",", campos.Select(c => "?")) + ")", campos);
            }
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Ejecutar(CommandText, Params == null ? new object[0] : new[] { Params });
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return Paquete(Ejecutar("SELECT name FROM sqlite_master WHERE type = 'table'", new object[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return string.Join(",", Ejecutar("SELECT name FROM pragma_table_info(?)", new object[] { ProviderName }).Select(f => f[0]));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Paquete(LeerTabla(ProviderName).Where(f => Convert.ToString(f[0]) == Convert.ToString(Row)));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return string.Join(",", Data);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(empresa + "/" + programa + ".exe")).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine(pStCodProg);
        }
    }
}
