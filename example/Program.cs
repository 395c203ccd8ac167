// Hace la parte del programa cliente Midas que carga KNmRpr07 por COM:
// mono KNmRpr07Ejemplo.exe <host:puerto> <servicio> <usuario>
using System;
using System.Runtime.InteropServices;
using KNmRpr07BD;

namespace KNmRpr07Ejemplo
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmRpr07 servidor = new KNmRpr07();
            try
            {
                // Host:port comes first, then the service name, as in the usage line above.
                servidor.Set_Appserver(args[0], args[1]);
                object datosOut;
                string error;
                // ProgramLogin must come first, since the test server refuses the other calls from
                // a session that has no user; it returns 0, or 1 with the reason in error.
                Console.WriteLine("ProgramLogin: " + servidor.ProgramLogin(new object[] { args[2] }, out datosOut, out error) + " " + error);

                Console.WriteLine("EjecutarSQL: " + servidor.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS CLIENTES (CODIGO, NOMBRE)" }, out datosOut, out error) + " " + error);
                Console.WriteLine("EjecutarSQL: " + servidor.EjecutarSQL(new object[] { "INSERT INTO CLIENTES VALUES (1, 'Ana'), (2, 'Luis')" }, out datosOut, out error) + " " + error);
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());

                int recsOut;
                object parametros = DBNull.Value, ownerData = null;
                // Count -1 asks for every row and a null CommandText reads the whole table; each
                // element of the result is one row as object[].
                object[] filas = (object[])servidor.AS_GetRecords("CLIENTES", -1, out recsOut, 0, null, ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut);
                foreach (object[] fila in filas)
                    Console.WriteLine("  " + string.Join(" | ", fila));

                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                servidor.ActualizarSalidas("KNmRpr07");
                Console.WriteLine("ActualizarSalidas: KNmRpr07");
            }
            catch (COMException e)
            {
                Console.WriteLine("COMException: " + e.Message);
            }
            // It sits outside the try, so it also runs after a caught COMException.
            servidor.Dispose();
        }
    }
}
