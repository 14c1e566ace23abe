/*
 * Runs the KEd3Cajh client against the stub server hosted in-process on a free loopback port;
 * xUnit creates a new instance per fact, so each test has its own host and client. The facts check
 * login results, server faults arriving as COMException, the client reconnecting and repeating its
 * login after a restart or a failed connection, and how each call's arguments reach the server.
 * Some facts replace host on the same port, so host changes while puerto stays fixed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KEd3CajhBD;
using KEd3CajhWCF;
using Xunit;

public class KEd3CajhTests : IDisposable
{
    private readonly string puerto = PuertoLibre();
    private ServiceHost host;
    private readonly KEd3Cajh cliente = new KEd3Cajh();

    public KEd3CajhTests()
    {
        host = Program.AbrirServidor(puerto);
    }

    public void Dispose()
    {
        host.Abort();
    }

    private static string PuertoLibre()
    {
        // Port 0 lets the system choose a free port; stopping the listener releases it for
        // AbrirServidor to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port.ToString();
    }

    private int Ingresar(string usuario, out object datos, out string error)
    {
        cliente.Set_Appserver("localhost", puerto);
        return cliente.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
    }

    private void Ingresar()
    {
        Assert.Equal(0, Ingresar("ana", out _, out _));
    }

    private void ReiniciarServidor()
    {
        // Close frees the port before the new host binds it, and the new host starts with none of
        // the old sessions.
        host.Close();
        host = Program.AbrirServidor(puerto);
    }

    [Fact]
    public void ConnectsAndLogsIn()
    {
        Assert.Equal(0, Ingresar("ana", out object datos, out string error));
        Assert.Equal(new object[] { "ana" }, (object[])datos);
        Assert.Equal("", error);
    }

    [Fact]
    public void LoginFailsWithServerTextOrGivesZeroWhenUnreachable()
    {
        Assert.Equal(1, Ingresar("", out _, out string error));
        Assert.Equal("Usuario o clave inválidos", error);

        host.Abort();
        // With nothing listening, login still returns 0 and the failure shows only in the error
        // text, which names localhost and this test's port.
        Assert.Equal(0, Ingresar("ana", out _, out error));
        Assert.Contains("localhost:" + puerto, error);
    }

    [Fact]
    public void ReconnectsAfterServerRestartAndReplaysLogin()
    {
        Ingresar();
        ReiniciarServidor();
        // The restarted host has no session, so ValidarSesion would fault; success shows the
        // client reopened its channel and repeated the login before the SQL.
        Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out object datos, out _));
        Assert.Equal("Ejecutado: SELECT 1", ((object[])datos)[0]);
        ReiniciarServidor();
        object parametros = "p", owner = "";
        // Q has no stored delta on the new host, so the stub returns CommandText plus the joined
        // params: "SELECT 2" + "(p)".
        var registros = cliente.AS_GetRecords("Q", -1, out _, 0, "SELECT 2", ref parametros, ref owner);
        Assert.Equal("SELECT 2(p)", Encoding.UTF8.GetString((byte[])registros));
    }

    [Fact]
    public void EachProviderCallReopensAChannelThatCouldNotConnect()
    {
        var llamadas = new Func<object>[]
        {
            () => { object owner = ""; return cliente.AS_ApplyUpdates("P", new byte[] { 1 }, 0, out _, ref owner); },
            () => { object p = "", owner = ""; return cliente.AS_GetRecords("P", -1, out _, 0, "SQL", ref p, ref owner); },
            () => cliente.AS_DataRequest("P", new object[] { "d" }),
            () => cliente.AS_GetProviderNames(),
            () => { object owner = "o"; return cliente.AS_GetParams("P", ref owner); },
            () => { object owner = ""; return cliente.AS_RowRequest("P", "fila", 1, ref owner); },
            () => { cliente.EjecutarSQL(new object[] { "SELECT 1" }, out object datos, out _); return ((object[])datos)[0]; },
        };
        foreach (var llamada in llamadas)
        {
            // Each round aborts the host so login returns 0 with a connection error, then reopens
            // it, and the call must reconnect by itself; AS_ApplyUpdates gets null from the stub,
            // which reaches the caller as DBNull.Value, so NotNull holds for it too.
            host.Abort();
            Assert.Equal(0, Ingresar("ana", out _, out string error));
            Assert.NotEqual("", error);
            host = Program.AbrirServidor(puerto);
            Assert.NotNull(llamada());
        }
    }

    [Fact]
    public void ReconnectWithAFailedLoginGivesItsErrorText()
    {
        // The failed login is what the client repeats on reconnect, so after the restart the call
        // throws a COMException carrying the stub's login error text.
        Assert.Equal(1, Ingresar("", out _, out _));
        ReiniciarServidor();
        var ex = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _));
        Assert.Equal("Usuario o clave inválidos", ex.Message);
    }

    [Fact]
    public void ProviderCallsReachTheServer()
    {
        Ingresar();
        object owner = "o";
        // The stub stores the delta under Empleados and returns null, which the client hands back
        // as DBNull.Value; that stored delta makes Empleados the only provider name.
        Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Empleados", new byte[] { 7, 8 }, 0, out int errores, ref owner));
        Assert.Equal(0, errores);
        Assert.Equal("Empleados", cliente.AS_GetProviderNames());

        object parametros = DBNull.Value;
        // A stored delta is returned as the records whatever CommandText is, and the stub always
        // sets RecsOut to 1.
        Assert.Equal(new byte[] { 7, 8 }, cliente.AS_GetRecords("Empleados", -1, out int cantidad, 0, null, ref parametros, ref owner));
        Assert.Equal(1, cantidad);
        Assert.Equal("", parametros);
        parametros = 5;
        // Cargos has no stored delta, so the stub echoes the command and params: "SELECT" + "(5)".
        var registros = cliente.AS_GetRecords("Cargos", -1, out _, 0, "SELECT", ref parametros, ref owner);
        Assert.Equal("SELECT(5)", Encoding.UTF8.GetString((byte[])registros));

        Assert.Equal("Empleados:", cliente.AS_DataRequest("Empleados", DBNull.Value));
        Assert.Equal("Empleados:a,b", cliente.AS_DataRequest("Empleados", new object[] { "a", "b" }));
        Assert.Equal("Empleados:o", cliente.AS_GetParams("Empleados", ref owner));
        Assert.Equal("Empleados:fila:2", cliente.AS_RowRequest("Empleados", "fila", 2, ref owner));
        parametros = "x";
        cliente.AS_Execute("Empleados", "UPDATE", ref parametros, ref owner);
        Assert.Equal("Empleados:UPDATE:x", parametros);
    }

    [Fact]
    public void GenericSendsTheArrayOrEmptyText()
    {
        Ingresar();
        Assert.Equal(2, cliente.Generic(new object[] { "a", 1 }, out object datos));
        Assert.Equal(new object[] { 1, "a" }, (object[])datos);
        // The count 1 and the reversed result { "" } show DBNull.Value was sent as a one-element
        // array holding an empty string.
        Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
        Assert.Equal(new object[] { "" }, (object[])datos);
    }

    [Fact]
    public void ServerDate()
    {
        Ingresar();
        Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas()
    {
        Ingresar();
        // Salidas and Empresa are static and outlive each host, so the values carry the port to
        // tell this test's entry apart.
        cliente.ActualizarSalidas("PRG" + puerto);
        Assert.Contains("PRG" + puerto, KEd3CajhWCF.KEd3CajhWCF.Salidas);
    }

    [Fact]
    public void BuscarPathProgramaArreglo()
    {
        Ingresar();
        cliente.BuscarPathProgramaArreglo(new object[] { "NOM", "CON" }, "-p", "A", "ana", out object datos);
        // Each entry is tipo/codigo/programa.exe followed by the params: "A" + "/ana/" + "NOM" +
        // ".exe -p".
        Assert.Equal(new object[] { "A/ana/NOM.exe -p", "A/ana/CON.exe -p" }, (object[])datos);
    }

    [Fact]
    public void GenerarRMT()
    {
        Ingresar();
        Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void AsignaEmpresa()
    {
        Ingresar();
        cliente.AsignaEmpresa(new object[] { "EMP" + puerto });
        Assert.Equal(new object[] { "EMP" + puerto }, KEd3CajhWCF.KEd3CajhWCF.Empresa);
    }

    [Fact]
    public void EjecutarSQLReturnsCodeDataAndError()
    {
        Ingresar();
        Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out object datos, out string error));
        Assert.Equal(new object[] { "Ejecutado: SELECT 1" }, (object[])datos);
        Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out datos, out error));
        Assert.Equal("La sentencia SQL está vacía", error);
    }

    [Fact]
    public void ServerFaultBecomesCOMException()
    {
        cliente.Set_Appserver("localhost", puerto);
        // No login was made, so the stub's ValidarSesion faults and the client raises the fault
        // text as a COMException.
        var ex = Assert.Throws<COMException>(() => cliente.AS_GetProviderNames());
        Assert.Equal("No hay una sesión iniciada, ingrese con ProgramLogin", ex.Message);
    }

    [Fact]
    public void DisposeClosesOpenChannelAndAbortsFaultedOne()
    {
        Ingresar();
        cliente.Dispose();
        Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());

        // With the host gone the new channel cannot connect; Dispose must still complete without
        // throwing.
        host.Abort();
        cliente.Set_Appserver("localhost", puerto);
        cliente.Dispose();
    }
}
