/*
 * Runs the KNmRpr07 client end to end against the server in stubs/KNmRpr07WCF, which each test's
 * Servidor starts on a loopback port with a new SQLite file. The helpers build on one another:
 * Conectar sets the address and logs in as "ana", ConTabla also creates and fills a table, and
 * Registros reads a table back through AS_GetRecords. The fields datosOut, error and ownerData
 * serve only as out and ref targets shared by the helpers and the asserts. xUnit makes a new
 * instance, and so a new server, for each test, and calls Dispose after it. Some tests restart the
 * server partway through to see how the client behaves once its session is gone.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmRpr07BD.Tests
{
    // Cada prueba abre su propio servidor: el TcpChannelListener de Mono puede perder una
    // conexion nueva mientras cierra la sesion de una prueba anterior.
    public class KNmRpr07Tests : IDisposable
    {
        /// <summary>
        /// A field initializer, so each test's instance owns its own server and database file;
        /// Dispose below aborts the host and deletes the file.
        /// </summary>
        private Servidor servidor = new Servidor();
        private object ownerData;
        private object datosOut;
        private string error;

        public void Dispose()
        {
            servidor.Dispose();
        }

        /// <summary>
        /// The login is asserted here, so every test built on Conectar starts from a session that
        /// passed the server's user check.
        /// </summary>
        private KNmRpr07 Conectar()
        {
            KNmRpr07 kactus = new KNmRpr07();
            kactus.Set_Appserver(servidor.Direccion, "KNmRpr07WCF");
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana" }, out datosOut, out error));
            return kactus;
        }

        /// <summary>
        /// Columns declared without types keep the values as inserted, which is why CODIGO comes
        /// back as 1L and 2L (long) and NOMBRE as a string in the asserts.
        /// </summary>
        private KNmRpr07 ConTabla(string tabla)
        {
            KNmRpr07 kactus = Conectar();
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "CREATE TABLE " + tabla + " (CODIGO, NOMBRE)" }, out datosOut, out error));
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "INSERT INTO " + tabla + " VALUES (1, 'Ana'), (2, 'Luis')" }, out datosOut, out error));
            return kactus;
        }

        /// <summary>
        /// Count -1 with a null CommandText reads every row of the table; parametros starts as
        /// DBNull.Value, the same way the example passes it.
        /// </summary>
        private object[] Registros(KNmRpr07 kactus, string tabla)
        {
            int recsOut;
            object parametros = DBNull.Value;
            return (object[])kactus.AS_GetRecords(tabla, -1, out recsOut, 0, null, ref parametros, ref ownerData);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioYRechazaUnoVacioOSinSesion()
        {
            using (KNmRpr07 kactus = Conectar())
            {
                // The datosOut from Conectar holds the user first, then the server time.
                Assert.Equal("ana", ((object[])datosOut)[0]);

                Assert.Equal(1, kactus.ProgramLogin(new object[] { "" }, out datosOut, out error));
                Assert.NotEmpty(error);

                // After the restart the client's session is gone; ProgramLogin then returns 1 with
                // a message rather than logging in again, while SesionCaida shows other calls
                // recovering.
                servidor.Reiniciar();
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana" }, out datosOut, out error));
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveLasFilasYElErrorDeUnaSentenciaMala()
        {
            using (KNmRpr07 kactus = ConTabla("T_SQL"))
            {
                Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT NOMBRE FROM T_SQL WHERE CODIGO = 2" }, out datosOut, out error));
                // Rows come back as an array of object[] rows; here that is one row with one
                // column.
                Assert.Equal(new object[] { new object[] { "Luis" } }, datosOut);

                Assert.Equal(1, kactus.EjecutarSQL(new object[] { "SELEC 1" }, out datosOut, out error));
                // A bad statement gives 1 and SQLite's message in error instead of an exception.
                Assert.Contains("syntax error", error);
            }
        }

        [Fact]
        public void AS_GetProviderNames_NombraLaTabla()
        {
            using (KNmRpr07 kactus = ConTabla("T_NOMBRES"))
                Assert.Contains("T_NOMBRES", (string)kactus.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_TodasLasFilasOHastaCount()
        {
            using (KNmRpr07 kactus = ConTabla("T_REGISTROS"))
            {
                int recsOut;
                object parametros = DBNull.Value;
                object[] filas = (object[])kactus.AS_GetRecords("T_REGISTROS", -1, out recsOut, 0, null, ref parametros, ref ownerData);
                Assert.Equal(new object[] { new object[] { 1L, "Ana" }, new object[] { 2L, "Luis" } }, filas);
                Assert.Equal(2, recsOut);
                // After the call the client hands back an empty string in parametros, whatever
                // went in; the second call checks this again with an object[].
                Assert.Equal("", parametros);

                parametros = new object[] { 1 };
                // With Count 1 only the first row of the given CommandText comes back, so DESC
                // order yields Luis.
                filas = (object[])kactus.AS_GetRecords("T_REGISTROS", 1, out recsOut, 0, "SELECT * FROM T_REGISTROS ORDER BY CODIGO DESC", ref parametros, ref ownerData);
                Assert.Equal(new object[] { new object[] { 2L, "Luis" } }, filas);
                Assert.Equal(1, recsOut);
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_InsertaElDeltaYCuentaLosErrores()
        {
            using (KNmRpr07 kactus = ConTabla("T_DELTA"))
            {
                int errores;
                // A delta is an array of rows that are inserted as they are; when there are no
                // errors, the server's null result arrives as DBNull.Value.
                Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("T_DELTA", new object[] { new object[] { 3, "Eva" } }, -1, out errores, ref ownerData));
                Assert.Equal(0, errores);
                Assert.Equal(3, Registros(kactus, "T_DELTA").Length);

                // A one-value row fails against the two-column table; the result is then the array
                // of error messages, and errores holds their count.
                Assert.IsType<object[]>(kactus.AS_ApplyUpdates("T_DELTA", new object[] { new object[] { 4 } }, -1, out errores, ref ownerData));
                Assert.Equal(1, errores);
            }
        }

        [Fact]
        public void AS_GetParams_NombraLasColumnas()
        {
            using (KNmRpr07 kactus = ConTabla("T_PARAMS"))
                Assert.Equal(new object[] { "CODIGO", "NOMBRE" }, kactus.AS_GetParams("T_PARAMS", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_DevuelveLaFilaDelCodigo()
        {
            using (KNmRpr07 kactus = ConTabla("T_FILA"))
                Assert.Equal(new object[] { new object[] { 2L, "Luis" } }, kactus.AS_RowRequest("T_FILA", "2", 0, ref ownerData));
        }

        [Fact]
        public void AS_DataRequestYGeneric_DevuelvenLoEnviado()
        {
            using (KNmRpr07 kactus = Conectar())
            {
                // DBNull.Value sent as data comes back as a one-element array holding an empty
                // string, for AS_DataRequest and Generic alike; Generic returns that element
                // count, 1.
                Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("T", DBNull.Value));
                Assert.Equal(new object[] { "a", 1 }, kactus.AS_DataRequest("T", new object[] { "a", 1 }));

                Assert.Equal(1, kactus.Generic(DBNull.Value, out datosOut));
                Assert.Equal(new object[] { "" }, datosOut);
                Assert.Equal(2, kactus.Generic(new object[] { "a", 1 }, out datosOut));
                Assert.Equal(new object[] { "a", 1 }, datosOut);
            }
        }

        [Fact]
        public void AS_Execute_ActualizaLaTabla()
        {
            using (KNmRpr07 kactus = ConTabla("T_EXECUTE"))
            {
                object parametros = null;
                // The server runs CommandText by itself; ProviderName and the ref arguments play
                // no part in it.
                kactus.AS_Execute("T_EXECUTE", "UPDATE T_EXECUTE SET NOMBRE = 'Eva' WHERE CODIGO = 1", ref parametros, ref ownerData);
                Assert.Equal(new object[] { 1L, "Eva" }, Registros(kactus, "T_EXECUTE")[0]);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraActual()
        {
            using (KNmRpr07 kactus = Conectar())
                Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_GuardaProgramaUsuarioYEmpresa()
        {
            using (KNmRpr07 kactus = Conectar())
            {
                // AsignaEmpresa must come first in the same session; otherwise the server stores
                // null in EMPRESA.
                kactus.AsignaEmpresa(new object[] { "EMP01" });
                kactus.ActualizarSalidas("KNmRpr07T");
                kactus.EjecutarSQL(new object[] { "SELECT PROGRAMA, USUARIO, EMPRESA FROM SALIDAS WHERE PROGRAMA = 'KNmRpr07T'" }, out datosOut, out error);
                Assert.Equal(new object[] { new object[] { "KNmRpr07T", "ana", "EMP01" } }, datosOut);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
        {
            // Each program code becomes the server's base directory plus code.exe; datosOut is
            // read after the client is disposed because the out value stays in the field.
            using (KNmRpr07 kactus = Conectar())
                kactus.BuscarPathProgramaArreglo(new object[] { "KNmRpr01", "KNmRpr02" }, "", "", "ana", out datosOut);
            object[] rutas = (object[])datosOut;
            Assert.Equal(2, rutas.Length);
            Assert.EndsWith("KNmRpr02.exe", (string)rutas[1]);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            using (KNmRpr07 kactus = Conectar())
                Assert.Equal(3, kactus.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void FallasDelServidor_LleganComoCOMException()
        {
            // There is no login here, so the first call fails the server's session check, and its
            // text, which names ProgramLogin, reaches the COMException message.
            using (KNmRpr07 kactus = new KNmRpr07())
            {
                kactus.Set_Appserver(servidor.Direccion, "KNmRpr07WCF");
                COMException e = Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
                Assert.Contains("ProgramLogin", e.Message);

                kactus.ProgramLogin(new object[] { "ana" }, out datosOut, out error);
                // A missing table brings SQLite's error text through in the same way.
                e = Assert.Throws<COMException>(() => Registros(kactus, "NO_EXISTE"));
                Assert.Contains("no such table", e.Message);
            }
        }

        [Fact]
        public void SesionCaida_SeReabreYSeIngresaDeNuevo()
        {
            using (KNmRpr07 kactus = ConTabla("T_CAIDA"))
            {
                // Two restarts, each followed by a call that still returns both rows, show the
                // client getting its session back without a new ProgramLogin from the test.
                servidor.Reiniciar();
                Assert.Equal(2, Registros(kactus, "T_CAIDA").Length);

                servidor.Reiniciar();
                Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT * FROM T_CAIDA" }, out datosOut, out error));
                Assert.Equal(2, ((object[])datosOut).Length);

                // After a third restart no recovery is expected: Generic throws with the
                // inactivity-timeout text.
                servidor.Reiniciar();
                COMException e = Assert.Throws<COMException>(() => kactus.Generic(DBNull.Value, out datosOut));
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmRpr07 kactus = Conectar();
            // Once disposed, any call fails as a COMException, so a client is not reused after
            // Dispose.
            kactus.Dispose();
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }
    }
}
