// Hace la parte del cliente Delphi, que crea KGnLogboBD.KGnLogbo por COM:
// KGnLogboHost SERVIDOR PUERTO USUARIO [SQL ...]
using System;
using System.Linq;
using KGnLogboBD;

namespace KGnLogboHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KGnLogbo logbo = new KGnLogbo();
            // Server and port come from args[0] and args[1], and the user from args[2]; with fewer
            // arguments the indexing throws IndexOutOfRangeException.
            logbo.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = logbo.ProgramLogin(new object[] { args[2] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado);
            // A result of 1 means the login failed and error holds the reason, so the client is
            // disposed and no other call is made.
            if (resultado == 1)
            {
                Console.WriteLine(error);
                logbo.Dispose();
                return;
            }
            Console.WriteLine("BuscarFechaServidor: " + logbo.BuscarFechaServidor());
            foreach (string sql in args.Skip(3))
            {
                // Each argument after the user runs as its own statement; on success datos holds
                // one object[] per row, printed tab-separated.
                if (logbo.EjecutarSQL(new object[] { sql }, out datos, out error) == 1)
                    Console.WriteLine(error);
                else
                    foreach (object[] fila in (object[])datos)
                        Console.WriteLine(string.Join("\t", fila));
            }
            logbo.Dispose();
        }
    }
}
