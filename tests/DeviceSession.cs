using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>The server stand-in on a free port, started once for the tests that use the device.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public int Port { get; }
        /// <summary>What the server printed (e.g. its "MAIL to" lines).</summary>
        public List<string> Output { get; } = new List<string>();
        private readonly Process prcServer;

        public ServerFixture()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so the
            // server can bind that port.
            TcpListener tcpFree = new TcpListener(IPAddress.Loopback, 0);
            tcpFree.Start();
            Port = ((IPEndPoint)tcpFree.LocalEndpoint).Port;
            tcpFree.Stop();
            prcServer = Process.Start(new ProcessStartInfo("dotnet", "GarmenixServer.dll --urls http://127.0.0.1:" + Port)
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true, UseShellExecute = false
            });
            // Output lines arrive on another thread, hence the lock. A null line stands for end of
            // stream and is stored as an empty line.
            prcServer.OutputDataReceived += (s, e) => { lock (Output) { Output.Add(e.Data ?? ""); } };
            prcServer.BeginOutputReadLine();
            // Polls every 100 ms, up to 200 times (20 s), until the server accepts a connection.
            // After that the constructor returns without error anyway.
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>Starts the app on the device (as the README's start command does), types the lines and returns what the device printed.</summary>
        public string FntRunDevice(string varFilesFolder, params string[] arrLines)
        {
            return FntRunDeviceOn(Port, varFilesFolder, arrLines);
        }

        /// <summary>The same, with the addresses pointed at the given port of this machine (a closed port: no service can be reached).</summary>
        public static string FntRunDeviceOn(int intPort, string varFilesFolder, params string[] arrLines)
        {
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", "Device.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            // Pointing the proxy variable at this port sends the device's HTTP requests to this
            // machine, whatever host they name.
            psi.Environment["http_proxy"] = "http://127.0.0.1:" + intPort;
            // A null folder gives a fresh random path, so the device starts with no saved files
            // from earlier runs.
            psi.Environment["DEVICE_FILES"] = varFilesFolder ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (Process prcDevice = Process.Start(psi))
            {
                foreach (string varLine in arrLines)
                {
                    prcDevice.StandardInput.WriteLine(varLine);
                }
                // "quit" lets the device exit; otherwise ReadToEnd would wait for output that
                // never ends.
                prcDevice.StandardInput.WriteLine("quit");
                string varOutput = prcDevice.StandardOutput.ReadToEnd();
                prcDevice.WaitForExit();
                return varOutput;
            }
        }

        /// <summary>The part of the device's output printed after the given input line.</summary>
        public static string FntAfter(string varOutput, string varLine)
        {
            // Takes the last occurrence, so when a line was typed more than once, the output after
            // the later one is returned.
            int intAt = varOutput.LastIndexOf("> " + varLine, StringComparison.Ordinal);
            Assert.True(intAt >= 0, "no input line " + varLine + " in:\n" + varOutput);
            // The part ends at the next prompt. Starting at intAt + 2 skips the prompt that opens
            // this part.
            int intNext = varOutput.IndexOf("\n> ", intAt + 2, StringComparison.Ordinal);
            return intNext < 0 ? varOutput.Substring(intAt) : varOutput.Substring(intAt, intNext - intAt);
        }

        public void Dispose()
        {
            // Kill(true) also ends any child processes the server started.
            prcServer.Kill(true);
        }
    }

    /// <summary>
    /// Tests in this collection share one server and never run in parallel with each other.
    /// </summary>
    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<ServerFixture>
    {
    }
}
