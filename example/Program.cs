// Does the Delphi Midas client's part:
// KBiRendoBD.Example.exe HOST PORT USER PASSWORD PROVIDER RECORD
using System;
using KBiRendoBD;

namespace KBiRendoBD.Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            KBiRendo kbirendo = new KBiRendo();
            // Host and port go in as strings, straight from the first two arguments.
            kbirendo.Set_Appserver(args[0], args[1]);
            object dataOUT;
            string txtError;
            // A result of 1 means the login was rejected, with the reason in txtError. The program
            // then exits with 1.
            if (kbirendo.ProgramLogin(new object[] { args[2], args[3] }, out dataOUT, out txtError) == 1)
            {
                Console.WriteLine("Ingreso rechazado: " + txtError);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + kbirendo.BuscarFechaServidor());

            int errores, registros;
            // The ref arguments start as null owner data and DBNull parameters, the same values
            // the tests pass.
            object ownerData = null, parametros = DBNull.Value;
            kbirendo.AS_ApplyUpdates(args[4], args[5], 0, out errores, ref ownerData);
            // A count of -1 asks for every record of the provider named by args[4].
            object datos = kbirendo.AS_GetRecords(args[4], -1, out registros, 0, "", ref parametros, ref ownerData);
            Console.WriteLine(registros + " registros en " + args[4] + ":");
            Console.WriteLine(datos);
            kbirendo.Dispose();
            return 0;
        }
    }
}
