// Stand-in for the Kactus application server's service IKNmRpr07WCF, which can't be had
// here: a small server over net.tcp whose Midas providers are the tables of one SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KNmRpr07BD.ServiceReference;
using Microsoft.Data.Sqlite;

namespace KNmRpr07WCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServicioKNmRpr07 : IKNmRpr07WCF
    {
        private static string baseDatos;
        private string usuario;
        private string empresa;

        public static ServiceHost Abrir(string hostPuerto, string servicio, string archivo)
        {
            SQLitePCL.Batteries_V2.Init();
            baseDatos = archivo;
            ServiceHost host = new ServiceHost(typeof(ServicioKNmRpr07));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmRpr07WCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + hostPuerto + "/" + servicio);
            KnownTypesBehavior.Apply(endpoint);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Abrir(args[0], args[1], args.Length > 2 ? args[2] : "KNmRpr07WCF.db");
            Console.WriteLine("Escuchando en net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Validar()
        {
            if (usuario == null)
                throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin");
        }

        private SqliteCommand Comando(string sql)
        {
            Validar();
            SqliteConnection conexion = new SqliteConnection("Data Source=" + baseDatos);
            conexion.Open();
            return new SqliteCommand(sql, conexion);
        }

        private object[] Consultar(string sql, int count)
        {
            List<object> filas = new List<object>();
            using (SqliteCommand comando = Comando(sql))
            using (comando.Connection)
            using (SqliteDataReader lector = comando.ExecuteReader())
            {
                while ((count < 0 || filas.Count < count) && lector.Read())
                {
                    object[] fila = new object[lector.FieldCount];
                    for (int i = 0; i < fila.Length; i++)
                        fila[i] = lector.IsDBNull(i) ? null : lector.GetValue(i);
                    filas.Add(fila);
                }
            }
            return filas.ToArray();
        }

        private void Ejecutar(string sql, params object[] valores)
        {
            using (SqliteCommand comando = Comando(sql))
            using (comando.Connection)
            {
                for (int i = 0; i < valores.Length; i++)
                    comando.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
                comando.ExecuteNonQuery();
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<object> errores = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                string[] nombres = new string[fila.Length];
                for (int i = 0; i < fila.Length; i++)
                    nombres[i] = "@p" + i;
                try
                {
                    Ejecutar("INSERT INTO " + ProviderName + " VALUES (" + string.Join(",", nombres) + ")", fila);
                }
                catch (SqliteException e)
                {
                    errores.Add(e.Message);
                }
            }
            ErrorCount = errores.Count;
            return ErrorCount == 0 ? null : errores.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] filas = Consultar(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Count);
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            List<string> tablas = new List<string>();
            foreach (object[] fila in Consultar("SELECT name FROM sqlite_master WHERE type = 'table'", -1))
                tablas.Add((string)fila[0]);
            return string.Join(",", tablas);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            using (SqliteCommand comando = Comando("SELECT * FROM " + ProviderName))
            using (comando.Connection)
            using (SqliteDataReader lector = comando.ExecuteReader())
            {
                object[] columnas = new object[lector.FieldCount];
                for (int i = 0; i < columnas.Length; i++)
                    columnas[i] = lector.GetName(i);
                return columnas;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            List<object> filas = new List<object>();
            foreach (object[] fila in Consultar("SELECT * FROM " + ProviderName, -1))
                if (Convert.ToString(fila[0]) == Convert.ToString(Row))
                    filas.Add(fila);
            return filas.ToArray();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Ejecutar(CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIn = pDataIN == null || pDataIN.Length == 0 ? null : Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(usuarioIn))
            {
                pDataOUT = null;
                pStError = "El usuario es obligatorio";
                return 1;
            }
            usuario = usuarioIn;
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Validar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ejecutar("CREATE TABLE IF NOT EXISTS SALIDAS (PROGRAMA, USUARIO, EMPRESA, FECHA)");
            Ejecutar("INSERT INTO SALIDAS VALUES (@p0, @p1, @p2, @p3)", pStCodProg, usuario, empresa, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = Array.ConvertAll(pArrPrograma, codigo => (object)Path.Combine(AppDomain.CurrentDomain.BaseDirectory, codigo + ".exe"));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Consultar((string)pDataIN[0], -1);
                pStError = "";
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }
    }
}
