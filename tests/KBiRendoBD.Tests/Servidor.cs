/*
 * Gives each test a fresh server process and a way to wait on its console output. The constructor
 * picks the port, Iniciar starts the process and blocks until it reports listening, and Esperar
 * polls the collected lines. Detener followed by Iniciar restarts the server on the same port. The
 * output handler and Esperar run on different threads, so both touch Lineas only under its lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KBiRendoBD.Tests
{
    // Runs the stand-in server as its own process on a free loopback port and keeps what it prints.
    public class Servidor : IDisposable
    {
        public readonly string Puerto;
        readonly List<string> Lineas = new List<string>();
        Process proceso;

        public Servidor()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so the
            // server process can bind that number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            // Clearing first means Esperar only matches lines from the process started here, not
            // from one stopped earlier.
            lock (Lineas)
                Lineas.Clear();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KBiRendoServer.exe");
            proceso = new Process { StartInfo = new ProcessStartInfo("mono", exe + " " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true } };
            proceso.OutputDataReceived += (s, e) => { lock (Lineas) if (e.Data != null) Lineas.Add(e.Data); };
            proceso.Start();
            proceso.BeginOutputReadLine();
            Esperar("Escuchando");
        }

        public void Esperar(string linea)
        {
            // 300 tries of 50 ms allow about 15 seconds, and a line matches by prefix.
            for (int i = 0; i < 300; i++)
            {
                lock (Lineas)
                    if (Lineas.Exists(l => l.StartsWith(linea)))
                        return;
                Thread.Sleep(50);
            }
            throw new TimeoutException("El servidor no imprimió " + linea);
        }

        public KBiRendo Ingresar()
        {
            KBiRendo kbirendo = new KBiRendo();
            kbirendo.Set_Appserver("127.0.0.1", Puerto);
            object dataOUT;
            string txtError;
            kbirendo.ProgramLogin(new object[] { "ana", "secreta" }, out dataOUT, out txtError);
            return kbirendo;
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public void Dispose()
        {
            // After Detener the process has already exited, so it is not killed a second time.
            if (!proceso.HasExited)
                Detener();
        }
    }
}
