// Hace la parte del cliente Delphi de Kactus: Cliente.exe HOST PUERTO USUARIO CLAVE
using System;
using KPnMeltavexBD;

namespace Cliente
{
    class Program
    {
        static void Main(string[] args)
        {
            // Leaving the using block disposes servidor, which closes its connection; the tests
            // expect any call after Dispose to throw COMException.
            using (KPnMeltavex servidor = new KPnMeltavex())
            {
                servidor.Set_Appserver(args[0], args[1]);

                object datos;
                string error;
                int retorno = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                Console.WriteLine("ProgramLogin: {0} {1}", retorno, error);

                // Zero means the login was accepted; on any other code, only the code and error
                // text are printed and no further calls are made.
                if (retorno == 0)
                {
                    Console.WriteLine("Fecha del servidor: {0}", servidor.BuscarFechaServidor());
                    Console.WriteLine("Proveedores: {0}", servidor.AS_GetProviderNames());
                }
            }
        }
    }
}
