// Does the part of the COM client (a Delphi MIDAS program that creates KGnLgmsiBD.KGnLgmsi):
// connects, logs in, calls each job once and prints what comes back.
using System;
using System.Linq;
using AppServerBridge;

namespace Example
{
    /// <summary>
    /// Runs each client call once in a fixed order and prints every result. Each call except the
    /// first reuses the one client that logged in.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Renders a value for the console. An object[] becomes "[a, b]", with each item rendered
        /// the same way, so { "x", new object[] { 1, 2 } } prints "[x, [1, 2]]". Any other value
        /// goes through Convert.ToString, which turns null into an empty string.
        /// </summary>
        private static string Texto(object pValor)
        {
            object[] larrValor = pValor as object[];
            return larrValor == null ? Convert.ToString(pValor) : "[" + string.Join(", ", larrValor.Select(Texto)) + "]";
        }

        /// <summary>
        /// Arguments are positional (server, service, user, password), and each missing one falls
        /// back to its default, so passing one argument changes only the server. Returns 1 when the
        /// login is refused and 0 once every call has run.
        /// </summary>
        public static int Main(string[] args)
        {
            string lStServer = args.Length > 0 ? args[0] : "127.0.0.1:8523";
            string lStService = args.Length > 1 ? args[1] : "KGnLgmsi";
            string lStUser = args.Length > 2 ? args[2] : "user";
            string lStPassword = args.Length > 3 ? args[3] : "clave";

            AppServerClient lCliente = new AppServerClient();
            lCliente.Set_Appserver(lStServer, lStService);
            object lDataOut;
            string lStError;
            // A result of 1 means the login was refused, with the reason in lStError. The test
            // host refuses a blank user or password. The client is disposed before the early exit.
            if (lCliente.ProgramLogin(new object[] { lStUser, lStPassword }, out lDataOut, out lStError) == 1)
            {
                Console.WriteLine("ProgramLogin rechazado: " + lStError);
                lCliente.Dispose();
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Texto(lDataOut));

            int lRecsOut;
            // The tests show that when Params is DBNull.Value, the client sends it as a one-item
            // array and hands lParams back as an empty string.
            object lParams = DBNull.Value;
            object lOwner = "owner";
            object loData = lCliente.AS_GetRecords("clientes", -1, out lRecsOut, 0, "select * from clientes", ref lParams, ref lOwner);
            Console.WriteLine("AS_GetRecords: " + loData + ", RecsOut " + lRecsOut);
            int lErrorCount;
            loData = lCliente.AS_ApplyUpdates("clientes", new byte[] { 1, 2, 3 }, -1, out lErrorCount, ref lOwner);
            // The tests show a null result from the server reaching the caller as DBNull, which is
            // printed here as "Null".
            Console.WriteLine("AS_ApplyUpdates: " + (loData is DBNull ? "Null" : loData) + ", ErrorCount " + lErrorCount);
            // OwnerData is passed by reference and comes back replaced, so it is set again before
            // the later calls that pass it.
            lOwner = "owner";
            Console.WriteLine("AS_GetParams: " + lCliente.AS_GetParams("clientes", ref lOwner));
            Console.WriteLine("AS_GetProviderNames: " + lCliente.AS_GetProviderNames());
            Console.WriteLine("AS_DataRequest: " + lCliente.AS_DataRequest("clientes", new object[] { "dato" }));
            lOwner = "owner";
            Console.WriteLine("AS_RowRequest: " + lCliente.AS_RowRequest("clientes", new byte[] { 7 }, 1, ref lOwner));
            lParams = 5;
            lOwner = "owner";
            // AS_Execute writes back both Params and OwnerData, so both are printed after the
            // call.
            lCliente.AS_Execute("clientes", "update clientes", ref lParams, ref lOwner);
            Console.WriteLine("AS_Execute: Params " + lParams + ", OwnerData " + lOwner);
            Console.WriteLine("Generic: " + lCliente.Generic(new object[] { "consulta", 1 }, out lDataOut) + ", " + Texto(lDataOut));
            Console.WriteLine("BuscarFechaServidor: " + lCliente.BuscarFechaServidor());
            lCliente.ActualizarSalidas("PRG01");
            Console.WriteLine("ActualizarSalidas: PRG01");
            lCliente.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "params", "A", lStUser, out lDataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(lDataOut));
            Console.WriteLine("GenerarRMT: " + lCliente.GenerarRMT(new object[] { "rmt", 2026 }));
            lCliente.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");
            // The error text is quoted so that an empty one still shows as ''.
            Console.WriteLine("EjecutarSQL: " + lCliente.EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lStError) + ", " + Texto(lDataOut) + ", error '" + lStError + "'");
            lCliente.Dispose();
            Console.WriteLine("Dispose");
            return 0;
        }
    }
}
