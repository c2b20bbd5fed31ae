/*
 * Runs the built program as a child process, with an XML config written to a fresh temp folder
 * that also serves as its working directory, and points the program's socket at a loopback
 * listener. The first test accepts the connection, reads until every expected topic has arrived,
 * sends "exit" on stdin, and then drains the stream until the program closes its end. After that
 * it checks the exit code, the console text and the log file in that folder. The second test
 * leaves the port with no listener and expects the connection-failure message and exit code 1225.
 */
namespace RtdStockClient.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using Xunit;

    /// <summary>
    /// Runs the built program as a process, as a user starts it.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void ForwardsUpdatesUntilExit()
        {
            // Port 0 lets the OS pick a free port, and the listener must be started before the
            // process so that the program's connect finds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Process process = Start(((IPEndPoint)listener.LocalEndpoint).Port, out string folder);
            using NetworkStream stream = listener.AcceptTcpClient().GetStream();
            stream.ReadTimeout = 10000;
            var received = new StringBuilder();
            var buffer = new byte[4096];
            string[] expected = { "Price/VOD.L/Bid=", "Price/VOD.L/Ask=", "Price/BARC.L/Bid=", "Price/BARC.L/Ask=" };
            // Reads can split or join the program's messages, so text accumulates until all four
            // prefixes appear; for example "Price/VOD.L/Bid=" comes from the SendFormat template,
            // with the value following.
            while (!Array.TrueForAll(expected, received.ToString().Contains))
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                // A zero-byte read means the program closed the connection before all topics
                // arrived, and failing here ends what would otherwise be an endless loop.
                Assert.NotEqual(0, read);
                received.Append(Encoding.UTF8.GetString(buffer, 0, read));
            }

            process.StandardInput.WriteLine("exit");
            // Reading until zero bytes waits for the program to close its socket after "exit".
            while (stream.Read(buffer, 0, buffer.Length) > 0)
            {
            }

            Assert.True(process.WaitForExit(10000));
            Assert.Equal(0, process.ExitCode);
            Assert.Contains("RTD Client started. Listening for updates.", process.StandardOutput.ReadToEnd());
            string log = File.ReadAllText(Path.Combine(folder, "RtdStockClient.log"));
            Assert.Contains("DEBUG Reading config file.", log);
            // The class [1-9] needs a nonzero first digit, so at least one update must have been
            // counted.
            Assert.Matches("INFO Closing socket connection. Total updates sent: [1-9]", log);
        }

        [Fact]
        public void EndsWith1225WithoutListener()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener after taking its port leaves a port on which connections are
            // refused.
            listener.Stop();
            Process process = Start(port, out _);
            Assert.True(process.WaitForExit(10000));
            Assert.Contains("Socket connection could not be made.", process.StandardOutput.ReadToEnd());

            // Exit codes outside Windows keep only their low byte.
            Assert.Equal(OperatingSystem.IsWindows() ? 1225 : 1225 & 0xFF, process.ExitCode);
        }

        private static Process Start(int port, out string folder)
        {
            // The config path "test.xml" is relative, so it resolves against this folder, and the
            // log file is expected there too.
            folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "test.xml"), "<Nini><Section Name=\"Stocks\"><Key Name=\"StockCodes\" Value=\"VOD.L,BARC.L\" />"
                + "<Key Name=\"RtdFunctions\" Value=\"Bid,Ask\" /></Section><Section Name=\"Socket\"><Key Name=\"Port\" Value=\"" + port + "\" />"
                + "<Key Name=\"SendFormat\" Value=\"%Topic%/%StockCode%/%Function%=%NewValue%;\" /></Section><Section Name=\"RtdServer\" /></Nini>");
            var info = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "RtdStockClient.dll"), "test.xml" })
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            return Process.Start(info);
        }
    }
}
