// Does the Delphi client's part: connects, logs in, asks the server's date, runs a SQL text and reads records.
// Arguments: host port user password sql
using System;
using System.Text;
using KEd3CajhBD;

public static class Program
{
    public static void Main(string[] args)
    {
        using (var appServer = new KEd3Cajh())
        {
            appServer.Set_Appserver(args[0], args[1]);
            var codigo = appServer.ProgramLogin(new object[] { args[2], args[3] }, out object datos, out string error);
            Console.WriteLine("Login: " + codigo + " " + error);
            // ProgramLogin gives 0 with an error text when the server cannot be reached, so both
            // the code and the text must be checked.
            if (codigo != 0 || error != "")
            {
                return;
            }
            Console.WriteLine("Fecha del servidor: " + appServer.BuscarFechaServidor());
            appServer.EjecutarSQL(new object[] { args[4] }, out object resultado, out error);
            Console.WriteLine("SQL: " + string.Join(", ", (object[])resultado) + error);
            object parametros = DBNull.Value, owner = "";
            // A DBNull Params goes to the server as one empty string, and the records come back as
            // bytes.
            var registros = appServer.AS_GetRecords("Consulta", -1, out int cantidad, 0, args[4], ref parametros, ref owner);
            Console.WriteLine("Registros (" + cantidad + "): " + Encoding.UTF8.GetString((byte[])registros));
        }
    }
}
