/*
 * Test fixture that runs the AppServer stub under mono on a free loopback port and hands out
 * KNmDhono clients aimed at it. Iniciar starts the process and blocks until it prints listening.
 * Detener closes the process's standard input, which ends the server's ReadToEnd, and then waits
 * for it to exit, so Iniciar can start the server again on the same port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace KNmDhonoBD.Tests
{
    public class ServidorKactus : IDisposable
    {
        private readonly int g_puerto;
        private Process g_proceso;

        public ServidorKactus()
        {
            // Port 0 lets the OS choose a free port. The listener stops before mono binds, so that
            // port is only likely still free.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            g_puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            string configuracion = typeof(ServidorKactus).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration;
            // The path climbs five levels from the test output folder and picks the stub build
            // that matches this assembly's configuration.
            string servidor = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/AppServer/bin", configuracion, "net48/AppServer.exe");
            ProcessStartInfo inicio = new ProcessStartInfo("mono", servidor + " " + g_puerto + " KNmDhonoWCF");
            inicio.RedirectStandardInput = true;
            inicio.RedirectStandardOutput = true;
            g_proceso = Process.Start(inicio);
            Assert.Equal("listening", g_proceso.StandardOutput.ReadLine());
        }

        public void Detener()
        {
            g_proceso.StandardInput.Close();
            g_proceso.WaitForExit();
        }

        public string LeerLinea()
        {
            return g_proceso.StandardOutput.ReadLine();
        }

        public KNmDhono Crear()
        {
            KNmDhono kactus = new KNmDhono();
            kactus.Set_Appserver("localhost:" + g_puerto, "KNmDhonoWCF");
            return kactus;
        }

        public KNmDhono Conectar()
        {
            KNmDhono kactus = Crear();
            object datos;
            string error;
            kactus.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error);
            return kactus;
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
