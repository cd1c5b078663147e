/*
 * Runs the KPnMeltavex client against an in-process stub WCF server. The tests check that each
 * answer echoes the call's input plus the session's user and company, and that server faults and
 * dropped connections reach the caller as COMException. Each test instance picks a free loopback
 * port, opens the stub host there and points the client at it, and Dispose aborts the host. Most
 * tests log in first, because the stub adds the session's user to its answers. Reiniciar replaces
 * the host on the same port, which ends the server-side session, and several tests check how the
 * client behaves across that.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KPnMeltavexWCF;
using Xunit;

namespace KPnMeltavexBD.Tests
{
    public class KPnMeltavexTests : IDisposable
    {
        /// <summary>
        /// Kept for the whole instance so that Reiniciar can reopen the host at the address the
        /// client was already given.
        /// </summary>
        readonly int puerto;
        ServiceHost host;
        /// <summary>
        /// One client serves every call in a test, including calls made after a host restart.
        /// </summary>
        readonly KPnMeltavex servidor = new KPnMeltavex();

        public KPnMeltavexTests()
        {
            // Port 0 lets the OS choose a free port, and the listener is stopped at once so that
            // the stub host can bind to that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKPnMeltavex.Abrir(puerto);
            servidor.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once, without a graceful close, so a faulted host or an open
            // session cannot make teardown throw or wait.
            host.Abort();
        }

        /// <summary>
        /// Always logs in as the same test user. An empty key is how tests get a rejected login,
        /// because the stub returns 1 when the user or the key is empty.
        /// </summary>
        int Ingresar(string clave, out object datos, out string error)
        {
            return servidor.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        }

        void Ingresar()
        {
            object datos;
            string error;
            Ingresar("secreta", out datos, out error);
        }

        /// <summary>
        /// The client keeps its address, but the new host's sessions start with an empty user and
        /// company.
        /// </summary>
        void Reiniciar()
        {
            host.Close();
            host = ServidorKPnMeltavex.Abrir(puerto);
        }

        /// <summary>
        /// Answers that the stub packages are UTF-8 bytes, so this cast fails if an answer is not a
        /// byte array.
        /// </summary>
        static string Texto(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete);
        }

        [Fact]
        public void ProgramLogin()
        {
            object datos;
            string error;
            Assert.Equal(0, Ingresar("secreta", out datos, out error));
            object[] respuesta = (object[])datos;
            Assert.Equal("ana", respuesta[0]);
            // The second slot carries the WCF session id, which must not be empty.
            Assert.False(String.IsNullOrEmpty((string)respuesta[1]));
        }

        [Fact]
        public void ProgramLoginRechazado()
        {
            object datos;
            string error;
            Assert.Equal(1, Ingresar("", out datos, out error));
            Assert.Equal("Usuario o clave vacíos", error);

            // After a rejected login and a restart, even a non-empty key is expected to return 1.
            Reiniciar();
            Assert.Equal(1, Ingresar("secreta", out datos, out error));
        }

        [Fact]
        public void Generic()
        {
            Ingresar();
            object datos;
            Assert.Equal(0, servidor.Generic(new object[] { "BuscarEmpleado", "123" }, out datos));
            // The stub appends the session's user and company to the input; the company is empty
            // because AsignaEmpresa was not called.
            Assert.Equal(new object[] { "BuscarEmpleado", "123", "ana", "" }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Ingresar();
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            Ingresar();
            servidor.ActualizarSalidas("NM001");
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Ingresar();
            object datos;
            servidor.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-p", "A", "ana", out datos);
            // Each entry is user type/user code/program.exe, followed by the parameters.
            Assert.Equal(new object[] { "A/ana/NM001.exe -p", "A/ana/NM002.exe -p" }, (object[])datos);
        }

        [Fact]
        public void GenerarRMT()
        {
            Ingresar();
            // The stub sums the text lengths: 4 + 2 + 1 = 7.
            Assert.Equal(7, servidor.GenerarRMT(new object[] { "2026", "12", "1" }));
        }

        [Fact]
        public void AsignaEmpresaYEjecutarSQL()
        {
            Ingresar();
            // Only the first element becomes the session's company; the stub ignores the second.
            servidor.AsignaEmpresa(new object[] { "E01", "Kactus" });
            object datos;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "select 1", "x" }, out datos, out error));
            Assert.Equal(new object[] { "select 1", "x", "ana", "E01" }, (object[])datos);
        }

        [Fact]
        public void ProveedoresMidas()
        {
            Ingresar();
            Assert.Equal("dspEmpleados,dspNomina", servidor.AS_GetProviderNames());

            object owner = "o";
            // The answer is the provider plus the user, and owner is replaced by the provider, the
            // old owner and the user, all as UTF-8 bytes.
            Assert.Equal("dspNomina,ana", Texto(servidor.AS_GetParams("dspNomina", ref owner)));
            Assert.Equal("dspNomina,o,ana", Texto(owner));

            int registros;
            object parametros = new object[] { "p1", "p2" };
            // The two params are joined into the answer, and the record count is the length of the
            // params array, 2.
            Assert.Equal("dspEmpleados,select x,p1,p2,ana", Texto(servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, "select x", ref parametros, ref owner)));
            Assert.Equal(2, registros);

            // The row goes as bytes, and the stub decodes it to text before adding the request
            // type 3.
            Assert.Equal("dspEmpleados,fila,3,ana", Texto(servidor.AS_RowRequest("dspEmpleados", Encoding.UTF8.GetBytes("fila"), 3, ref owner)));
            Assert.Equal("dspEmpleados,a,b,ana", Texto(servidor.AS_DataRequest("dspEmpleados", new object[] { "a", "b" })));

            int errores;
            // The stub returns null, which the client is expected to hand back as DBNull.Value; a
            // non-empty delta counts 0 errors.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("dspEmpleados", Encoding.UTF8.GetBytes("delta"), 0, out errores, ref owner));
            Assert.Equal(0, errores);
            // An empty delta decodes to empty text, which the stub counts as one error.
            servidor.AS_ApplyUpdates("dspEmpleados", new byte[0], 0, out errores, ref owner);
            Assert.Equal(1, errores);

            parametros = "p";
            servidor.AS_Execute("dspEmpleados", "borrar", ref parametros, ref owner);
            // Params comes back replaced by the command, the old params and the user.
            Assert.Equal("borrar,p,ana", Texto(parametros));
        }

        [Fact]
        public void DisposeCierraLaConexion()
        {
            Ingresar();
            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            Ingresar();
            object datos;
            object owner = "";
            // The stub's FaultException text is expected inside the COMException message; the
            // unknown provider is rejected by ValidarProveedor.
            Assert.Contains("El código del programa está vacío", Assert.Throws<COMException>(() => servidor.ActualizarSalidas("")).Message);
            Assert.Contains("El nombre del método está vacío", Assert.Throws<COMException>(() => servidor.Generic(new object[] { "" }, out datos)).Message);
            Assert.Contains("El proveedor otro no existe", Assert.Throws<COMException>(() => servidor.AS_GetParams("otro", ref owner)).Message);
        }

        [Fact]
        public void ReconectaEIngresaDeNuevo()
        {
            Ingresar();
            Reiniciar();

            int registros;
            object parametros = "p";
            object owner = "";
            // A fresh stub session starts with an empty user, so finding the user in this answer
            // means the client is expected to have logged in again on the new connection.
            Assert.Equal("dspEmpleados,select x,p,ana", Texto(servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, "select x", ref parametros, ref owner)));
            Reiniciar();
            object datos;
            string error;
            // After a second restart the client is again expected to recover; the company stays
            // empty because none was assigned.
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "select 1", "x" }, out datos, out error));
            Assert.Equal(new object[] { "select 1", "x", "ana", "" }, (object[])datos);
        }

        [Fact]
        public void SinReconexionLaLlamadaFalla()
        {
            Ingresar();
            Reiniciar();
            object parametros = "";
            object owner = "";
            // Unlike AS_GetRecords and EjecutarSQL in the test above, AS_Execute after a restart
            // is expected to fail.
            Assert.Throws<COMException>(() => servidor.AS_Execute("dspEmpleados", "borrar", ref parametros, ref owner));
        }

        [Fact]
        public void ReconexionConIngresoRechazado()
        {
            object datos;
            string error;
            Ingresar("", out datos, out error);
            Reiniciar();
            // With only a rejected login on record, the call after the restart is expected to
            // fail, and the whole message is that login's error text.
            Assert.Equal("Usuario o clave vacíos", Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
        }

        [Fact]
        public void ReglasDeEntrada()
        {
            Ingresar();
            int registros;
            object parametros = DBNull.Value;
            object owner = "";
            // A null command is expected to reach the stub as empty text, which becomes "select *
            // from" plus the provider. DBNull params arrive as a one-element array whose text is
            // empty, so the count is 1 and the answer has an empty field before the user.
            Assert.Equal("dspEmpleados,select * from dspEmpleados,,ana", Texto(servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref owner)));
            Assert.Equal(1, registros);
            // DBNull data also renders as empty text, which gives the two adjacent commas.
            Assert.Equal("dspEmpleados,,ana", Texto(servidor.AS_DataRequest("dspEmpleados", DBNull.Value)));
            object datos;
            // DBNull passed to Generic leaves the first element empty, so the stub raises its
            // empty-method-name fault.
            Assert.Contains("El nombre del método está vacío", Assert.Throws<COMException>(() => servidor.Generic(DBNull.Value, out datos)).Message);
        }
    }
}
