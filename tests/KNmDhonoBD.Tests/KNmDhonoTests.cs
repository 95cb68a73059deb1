/*
 * xUnit tests that run KNmDhono against the AppServer stub and check each reply the client passes
 * back. xUnit builds a new class instance for each test, so every test gets its own server process
 * on a fresh port, with empty static tables, and Dispose stops that process. Crear gives a client
 * that has not logged in, and Conectar gives one logged in as ana. Detener takes the server away
 * in the middle of a test to check how the client fails or recovers.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmDhonoBD.Tests
{
    public class KNmDhonoTests : IDisposable
    {
        private readonly ServidorKactus servidor = new ServidorKactus();

        public void Dispose()
        {
            servidor.Dispose();
        }

        [Fact]
        public void ProgramLogin_ingresa_o_rechaza_con_el_motivo()
        {
            KNmDhono kactus = servidor.Crear();
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            // The stub refuses an empty password with return 1 and its message, which reaches
            // error unchanged.
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);
            // With the process gone, a login is expected to return 1 with some error text rather
            // than throw.
            servidor.Detener();
            Assert.Equal(1, servidor.Crear().ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void AS_ApplyUpdates_devuelve_DBNull_cuando_el_servidor_no_responde_datos()
        {
            KNmDhono kactus = servidor.Conectar();
            int errores;
            object dueno = null;
            // The stub returns null and sets ErrorCount to 0, and the client is expected to turn
            // that null into DBNull.Value.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("clientes", new object[] { 1, "uno" }, 0, out errores, ref dueno));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void AS_GetRecords_devuelve_los_registros_y_limpia_Params()
        {
            KNmDhono kactus = servidor.Conectar();
            int errores, registros;
            object dueno = null;
            object parametros = new object[] { "p" };
            kactus.AS_ApplyUpdates("clientes", new object[] { 1, "uno" }, 0, out errores, ref dueno);
            kactus.AS_ApplyUpdates("clientes", new object[] { 2, "dos" }, 0, out errores, ref dueno);
            // The stub appended each Delta in call order, and a Count of -1 skips its Take, so
            // both rows come back and RecsOut is 2. Params is expected back as an empty string.
            object resultado = kactus.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref dueno);
            Assert.Equal(new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, resultado);
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_GetProviderNames_nombra_los_proveedores()
        {
            KNmDhono kactus = servidor.Conectar();
            int errores;
            object dueno = null;
            kactus.AS_ApplyUpdates("clientes", 1, 0, out errores, ref dueno);
            kactus.AS_ApplyUpdates("pedidos", 2, 0, out errores, ref dueno);
            // Each new provider name becomes a key in the stub's table, and the stub joins the
            // keys with commas.
            Assert.Equal("clientes,pedidos", kactus.AS_GetProviderNames());
        }

        [Fact]
        public void AS_Execute_guarda_los_parametros_que_AS_GetParams_devuelve()
        {
            KNmDhono kactus = servidor.Conectar();
            object parametros = new object[] { "fecha", 5 };
            object dueno = null;
            kactus.AS_Execute("clientes", "update", ref parametros, ref dueno);
            // The stub keeps Params per provider in a static table, so AS_GetParams returns what
            // AS_Execute stored.
            Assert.Equal(new object[] { "fecha", 5 }, kactus.AS_GetParams("clientes", ref dueno));
        }

        [Fact]
        public void AS_RowRequest_y_AS_DataRequest_devuelven_lo_pedido()
        {
            KNmDhono kactus = servidor.Conectar();
            object dueno = null;
            Assert.Equal(new object[] { 7, "fila" }, kactus.AS_RowRequest("clientes", new object[] { 7, "fila" }, 1, ref dueno));
            Assert.Equal(new object[] { "dato" }, kactus.AS_DataRequest("clientes", new object[] { "dato" }));
        }

        [Fact]
        public void DBNull_viaja_como_texto_vacio()
        {
            KNmDhono kactus = servidor.Conectar();
            int registros;
            object dueno = null;
            object parametros = DBNull.Value;
            object datos;
            kactus.AS_GetRecords("clientes", -1, out registros, 0, "select", ref parametros, ref dueno);
            Assert.Equal("", parametros);
            // DBNull is expected to reach the stub as an empty string. The stub echoes Data, so a
            // one-element array holding "" comes back, and Generic returns that array's length, 1.
            Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal(1, kactus.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void Generic_devuelve_los_datos_enviados()
        {
            KNmDhono kactus = servidor.Conectar();
            object datos;
            // Generic on the stub echoes the array and returns its length, 2.
            Assert.Equal(2, kactus.Generic(new object[] { "a", 1 }, out datos));
            Assert.Equal(new object[] { "a", 1 }, datos);
        }

        [Fact]
        public void EjecutarSQL_responde_con_el_usuario_y_la_empresa_asignada()
        {
            KNmDhono kactus = servidor.Conectar();
            object datos;
            string error;
            // The stub keeps the company in its per-session service instance, so a later call on
            // the same client sees EMP01 next to ana.
            kactus.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1", "ana", "EMP01" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            KNmDhono kactus = servidor.Conectar();
            Assert.True((DateTime.Now - kactus.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_registra_la_salida_del_usuario()
        {
            KNmDhono kactus = servidor.Conectar();
            kactus.ActualizarSalidas("KNM001");
            // The stub prints this line to its redirected output. Iniciar already read the
            // listening line, so this is the next one.
            Assert.Equal("ActualizarSalidas KNM001 ana", servidor.LeerLinea());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_y_GenerarRMT_responden_por_cada_programa()
        {
            KNmDhono kactus = servidor.Conectar();
            object rutas;
            kactus.BuscarPathProgramaArreglo(new object[] { "nomina", "kactus" }, "", "U", "ana", out rutas);
            Assert.Equal(new object[] { "nomina.exe", "kactus.exe" }, rutas);
            Assert.Equal(3, kactus.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void Una_falla_del_servidor_llega_como_COMException_con_su_mensaje()
        {
            KNmDhono kactus = servidor.Crear();
            // Crear skips login, so the stub's session check throws. Its error handler sends the
            // message as a fault, and the client is expected to raise it as a COMException with
            // the same text.
            COMException error = Assert.Throws<COMException>(() => kactus.GenerarRMT(new object[] { "a" }));
            Assert.Equal("Sesion sin ingreso: llame primero a ProgramLogin", error.Message);
        }

        [Fact]
        public void Tras_perder_la_sesion_reintenta_con_el_primer_ingreso_o_pide_ingresar()
        {
            KNmDhono sql = servidor.Conectar();
            KNmDhono registros = servidor.Conectar();
            KNmDhono generico = servidor.Conectar();
            // The restart drops every session and stored record. EjecutarSQL and AS_GetRecords are
            // expected to log in again as ana and succeed, with no company and no rows. Generic is
            // expected to fail with the inactivity message.
            servidor.Detener();
            servidor.Iniciar();
            object datos, dueno = null, parametros = DBNull.Value;
            string error;
            int cuantos;
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1", "ana", null }, datos);
            Assert.Equal(new object[0], registros.AS_GetRecords("clientes", -1, out cuantos, 0, "", ref parametros, ref dueno));
            COMException inactivo = Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out datos));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", inactivo.Message);
        }

        [Fact]
        public void Dispose_cierra_el_canal_o_lo_aborta_si_fallo()
        {
            KNmDhono cerrado = servidor.Conectar();
            KNmDhono fallido = servidor.Conectar();
            object datos;
            cerrado.Dispose();
            // A call after Dispose is expected to fail as a COMException that names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => cerrado.Generic(new object[] { "a" }, out datos)).Message);
            servidor.Detener();
            // Calls keep failing after the server stops, and the Dispose that follows must not
            // throw.
            Assert.Throws<COMException>(() => fallido.Generic(new object[] { "a" }, out datos));
            Assert.Throws<COMException>(() => fallido.Generic(new object[] { "a" }, out datos));
            fallido.Dispose();
        }
    }
}
