using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace KGnLogboBD.Tests
{
    // Inicia el servidor stand-in (stubs/KGnLogboWCF) como proceso propio en un puerto libre y guarda las líneas que escribe.
    public class ServidorFixture : IDisposable
    {
        private readonly Process proceso;
        public readonly List<string> Lineas = new List<string>();
        public readonly string Puerto;

        public ServidorFixture()
        {
            // Port 0 asks the OS for a free port. The listener then releases it so the server
            // process can bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            string servidor = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KGnLogboWCF.exe");
            proceso = new Process();
            proceso.StartInfo = new ProcessStartInfo("mono", "\"" + servidor + "\" " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true };
            // This handler runs on another thread, hence the lock. A null Data marks the end of
            // the stream.
            proceso.OutputDataReceived += (s, e) => { lock (Lineas) if (e.Data != null) Lineas.Add(e.Data); };
            proceso.Start();
            proceso.BeginOutputReadLine();
            // Waits up to 10 s (100 × 100 ms) for the first line, which the server prints after it
            // starts listening. If the line never comes, the fixture goes on anyway.
            for (int i = 0; i < 100 && Lineas.Count == 0; i++)
                Thread.Sleep(100);
        }

        // Un KGnLogbo apuntado al stand-in y con sesión iniciada, como lo usa el cliente Delphi.
        public KGnLogbo Cliente()
        {
            KGnLogbo cliente = new KGnLogbo();
            cliente.Set_Appserver("localhost", Puerto);
            object datos;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "prueba" }, out datos, out error));
            return cliente;
        }

        // La línea llega por la salida del proceso algo después de la respuesta: se espera hasta 5 segundos.
        public bool Imprimio(string texto)
        {
            // The sleep sits in the loop's step, so the first check runs at once. 50 × 100 ms
            // gives the 5 s.
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
                lock (Lineas)
                    if (Lineas.Exists(l => l.Contains(texto)))
                        return true;
            return false;
        }

        public void Dispose()
        {
            // Ending the process also discards the in-memory database.
            proceso.Kill();
        }
    }

    /// <summary>
    /// One ServidorFixture instance serves every test class in the "Servidor" collection.
    /// </summary>
    [CollectionDefinition("Servidor")]
    public class ServidorCollection : ICollectionFixture<ServidorFixture>
    {
    }
}
