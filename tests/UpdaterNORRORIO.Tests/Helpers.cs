using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Shared by the tests: free loopback ports, waits, temporary folders and helper processes.
/// </summary>
static class Helpers
{
    public static string OutputDir = AppDomain.CurrentDomain.BaseDirectory;

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static bool WaitFor(Func<bool> condition, int timeoutMs = 5000)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > timeoutMs)
                return false;
            Thread.Sleep(10);
        }
        return true;
    }

    public static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "norrorio-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A process whose output lines are kept; killed on Dispose.
    /// </summary>
    public class Child : IDisposable
    {
        private readonly Process fProcess;
        public readonly List<string> Lines = new List<string>();

        public Child(string fileName, string arguments)
        {
            fProcess = new Process { StartInfo = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            fProcess.Start();
            Read(fProcess.StandardOutput);
            Read(fProcess.StandardError);
        }

        /// <summary>
        /// On a thread of its own: Mono's BeginOutputReadLine holds a pool thread per stream, and
        /// the pool then comes late to the links' socket callbacks, so acks come after TimeoutSend.
        /// </summary>
        private void Read(StreamReader reader)
        {
            new Thread(() =>
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    lock (Lines) Lines.Add(line);
            }) { IsBackground = true }.Start();
        }

        public bool WaitLine(Func<string, bool> match, int timeoutMs = 10000)
        {
            return WaitFor(() => { lock (Lines) return Lines.Any(match); }, timeoutMs);
        }

        public string[] Snapshot()
        {
            lock (Lines) return Lines.ToArray();
        }

        public void Dispose()
        {
            try { fProcess.Kill(); } catch { }
            fProcess.WaitForExit(2000);
        }
    }

    /// <summary>
    /// The device stand-in on a free loopback port, with its own nodes file or a given one.
    /// </summary>
    public static Child StartStandIn(out int port, string nodesFile = null)
    {
        port = FreePort();
        var standIn = new Child("mono", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(OutputDir, "DeviceStandIn.exe"), port, nodesFile ?? Path.Combine(OutputDir, "StandInNodes.txt")));
        if (!standIn.WaitLine(l => l.StartsWith("listening")))
            throw new Exception("stand-in did not start: " + string.Join("\n", standIn.Snapshot()));
        return standIn;
    }
}
