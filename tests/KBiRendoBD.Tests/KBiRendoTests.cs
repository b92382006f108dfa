using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBiRendoBD.Tests
{
    public class KBiRendoTests
    {
        [Fact]
        public void ProgramLogin_acepta_un_usuario_y_rechaza_el_vacio()
        {
            using (Servidor servidor = new Servidor())
            {
                KBiRendo kbirendo = new KBiRendo();
                kbirendo.Set_Appserver("127.0.0.1", servidor.Puerto);
                object dataOUT;
                string txtError;
                Assert.Equal(0, kbirendo.ProgramLogin(new object[] { "ana", "secreta" }, out dataOUT, out txtError));
                Assert.Equal("ana", ((object[])dataOUT)[0]);

                Assert.Equal(1, kbirendo.ProgramLogin(new object[] { "", "secreta" }, out dataOUT, out txtError));
                Assert.Contains("Usuario vacío", txtError);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_y_AS_GetRecords_devuelven_los_registros()
        {
            using (Servidor servidor = new Servidor())
            {
                KBiRendo kbirendo = servidor.Ingresar();
                int errores, registros;
                object ownerData = null, parametros = DBNull.Value;
                // The server returns null from AS_ApplyUpdates, and the test expects it to reach
                // the caller as DBNull.Value.
                Assert.Equal(DBNull.Value, kbirendo.AS_ApplyUpdates("Clientes", "uno", 0, out errores, ref ownerData));
                kbirendo.AS_ApplyUpdates("Clientes", "dos", 0, out errores, ref ownerData);

                // Count -1 makes the server take every stored delta and join them with newlines.
                // The DBNull params are expected to come back as an empty string.
                Assert.Equal("uno\ndos", kbirendo.AS_GetRecords("Clientes", -1, out registros, 0, null, ref parametros, ref ownerData));
                Assert.Equal(2, registros);
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void Las_demas_llamadas_de_IAppServer_llegan_al_proveedor()
        {
            using (Servidor servidor = new Servidor())
            {
                KBiRendo kbirendo = servidor.Ingresar();
                int errores;
                object ownerData = null, parametros = null;
                kbirendo.AS_ApplyUpdates("Clientes", "uno", 0, out errores, ref ownerData);
                kbirendo.AS_Execute("Clientes", "borrar", ref parametros, ref ownerData);

                Assert.Equal("Clientes", kbirendo.AS_GetProviderNames());
                // The provider now holds the delta and the executed command text. The server
                // therefore reports a count of 2, and row 1 is the command.
                Assert.Equal(2, kbirendo.AS_GetParams("Clientes", ref ownerData));
                Assert.Equal("borrar", kbirendo.AS_RowRequest("Clientes", 1, 0, ref ownerData));
                // The server joins whatever array arrives, so a DBNull argument is expected to
                // reach it as an empty array.
                Assert.Equal("", kbirendo.AS_DataRequest("Clientes", DBNull.Value));
                Assert.Equal("a\nb", kbirendo.AS_DataRequest("Clientes", new object[] { "a", "b" }));
            }
        }

        [Fact]
        public void Las_llamadas_de_Kactus_llegan_al_servidor()
        {
            using (Servidor servidor = new Servidor())
            {
                KBiRendo kbirendo = servidor.Ingresar();
                object[] datos = { "a", "b" };
                object dataOUT;
                string error;
                // Generic echoes its input and returns its length, so DBNull is expected to travel
                // as a one-element array that comes back as {""}.
                Assert.Equal(1, kbirendo.Generic(DBNull.Value, out dataOUT));
                Assert.Equal(new object[] { "" }, dataOUT);
                Assert.True(Math.Abs((kbirendo.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
                // The server prefixes each program with the user code and a slash.
                kbirendo.BuscarPathProgramaArreglo(datos, "", "U", "ana", out dataOUT);
                Assert.Equal(new object[] { "ana/a", "ana/b" }, dataOUT);
                Assert.Equal(2, kbirendo.GenerarRMT(datos));
                Assert.Equal(2, kbirendo.EjecutarSQL(datos, out dataOUT, out error));
                Assert.Equal(datos, dataOUT);
                Assert.Equal(2, kbirendo.Progreso(datos, out dataOUT, out error));
                Assert.Equal(datos, dataOUT);
                Assert.Equal(2, kbirendo.Procesar(datos, out dataOUT, out error));
                Assert.Equal(datos, dataOUT);

                // These calls return nothing, so the test checks for them in the server's output,
                // where array arguments print inside braces.
                kbirendo.ActualizarSalidas("NOMINA");
                kbirendo.AsignaEmpresa(new object[] { "EMP01" });
                servidor.Esperar("ActualizarSalidas(NOMINA)");
                servidor.Esperar("AsignaEmpresa({EMP01})");
            }
        }

        [Fact]
        public void Una_falla_del_servidor_llega_como_COMException_con_su_mensaje()
        {
            using (Servidor servidor = new Servidor())
            {
                KBiRendo sinIngreso = new KBiRendo();
                sinIngreso.Set_Appserver("127.0.0.1", servidor.Puerto);
                // The server faults any call made before ProgramLogin, and the client is expected
                // to raise that fault as COMException with the fault's text.
                Assert.Contains("No ha iniciado sesión", Assert.Throws<COMException>(() => sinIngreso.BuscarFechaServidor()).Message);

                object ownerData = null;
                KBiRendo kbirendo = servidor.Ingresar();
                Assert.Contains("No existe el proveedor Ninguno", Assert.Throws<COMException>(() => kbirendo.AS_GetParams("Ninguno", ref ownerData)).Message);
            }
        }

        [Fact]
        public void Tras_perder_la_sesion_ingresa_de_nuevo_con_el_ingreso_guardado()
        {
            using (Servidor servidor = new Servidor())
            {
                KBiRendo kbirendo = servidor.Ingresar();
                // The restarted process holds no session, and Iniciar has cleared the old output.
                // A ProgramLogin(ana) line can therefore only come from the client logging in
                // again by itself, and the result of 1 is the length of the echoed input.
                servidor.Detener();
                servidor.Iniciar();

                object dataOUT;
                string error;
                Assert.Equal(1, kbirendo.EjecutarSQL(new object[] { "select 1" }, out dataOUT, out error));
                servidor.Esperar("ProgramLogin(ana)");
            }
        }

        [Fact]
        public void Tras_Dispose_una_llamada_falla_con_COMException()
        {
            using (Servidor servidor = new Servidor())
            {
                KBiRendo kbirendo = servidor.Ingresar();
                kbirendo.Dispose();
                // A call after Dispose is expected to fail instead of reaching the server.
                Assert.Throws<COMException>(() => kbirendo.BuscarFechaServidor());
            }
        }
    }
}
