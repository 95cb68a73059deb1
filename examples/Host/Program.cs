/*
 * Command-line example that points a KNmDhono client at server args[0] and service args[1], logs
 * in with args[2] and args[3], and prints each result. Only after login returns 0 does it print
 * the server date, and it runs args[4] as SQL when that argument is given.
 */
using KNmDhonoBD;
using System;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmDhono kactus = new KNmDhono();
            kactus.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int retorno = kactus.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            // A datos that is not an object array, such as null, prints as [].
            Console.WriteLine("ProgramLogin: " + retorno + " [" + string.Join(", ", datos as object[] ?? new object[0]) + "] " + error);
            if (retorno == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
                if (args.Length > 4)
                {
                    retorno = kactus.EjecutarSQL(new object[] { args[4] }, out datos, out error);
                    Console.WriteLine("EjecutarSQL: " + retorno + " [" + string.Join(", ", datos as object[] ?? new object[0]) + "] " + error);
                }
            }
            kactus.Dispose();
        }
    }
}
