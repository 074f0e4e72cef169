using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KBiCarprBD.Tests
{
    /// <summary>The stand-in app server, run as mono AppServer.exe on a free loopback port.</summary>
    public class AppServerProcess : IDisposable
    {
        public readonly string Port;
        public readonly List<string> Lines = new List<string>();
        private Process process;

        public AppServerProcess()
        {
            // Port 0 makes the system pick a free port; it is read back and the listener is
            // stopped to release it, so the server process can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            var listening = new ManualResetEventSlim();
            process = new Process();
            process.StartInfo = new ProcessStartInfo("mono", "AppServer.exe 127.0.0.1 " + Port)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process.OutputDataReceived += (sender, e) =>
            {
                // The handler runs on a thread other than the one Printed reads from, hence the
                // lock; the null that marks the end of output is added too.
                lock (Lines) Lines.Add(e.Data);
                // The server prints "Listening on" only after host.Open, so once this event is
                // set, calls find the endpoint open; if it is not set within five seconds, Start
                // throws.
                if (e.Data != null && e.Data.StartsWith("Listening")) listening.Set();
            };
            process.Start();
            process.BeginOutputReadLine();
            if (!listening.Wait(TimeSpan.FromSeconds(5))) throw new TimeoutException("The stand-in app server did not start");
        }

        public void Restart()
        {
            // Port is kept, so clients that already hold it reach the new process.
            Dispose();
            Start();
        }

        public bool Printed(string line)
        {
            // Output arrives asynchronously, so the list is checked up to 50 times, 100 ms apart,
            // which is about five seconds.
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
            {
                lock (Lines) if (Lines.Contains(line)) return true;
            }
            return false;
        }

        public KBiCarpr Connect()
        {
            var kbi = new KBiCarpr();
            kbi.Set_Appserver("127.0.0.1", Port);
            object dataOut;
            string error;
            kbi.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error);
            return kbi;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
