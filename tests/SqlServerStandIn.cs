/*
 * Runs stubs/sqlserver.py with python3 as a child process on a free loopback port, over a new
 * temporary database file loaded with the two schema files. The constructor blocks until that port
 * accepts a TCP connection, then sets ConnectionString and registers the AutoMapper profile.
 * Dispose ends the process and removes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AutoMapper;
using codBgtOriginT.Interface.AutoMapperProfile;

namespace codBgtOriginT.Tests
{
    /// <summary>
    /// Starts stubs/sqlserver.py on a free loopback port with a fresh database and both schema
    /// files, and registers the profile as a caller does.
    /// </summary>
    public class SqlServerStandIn : IDisposable
    {
        private readonly Process _server;
        /// <summary>
        /// A GUID name gives each fixture its own empty database file.
        /// </summary>
        private readonly string _dbFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public string ConnectionString { get; }

        public SqlServerStandIn()
        {
            // Climbs parent directories from the test binaries until it reaches the folder holding
            // stubs/sqlserver.py, because the script and schema paths are relative to it.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "sqlserver.py")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // Binding port 0 lets the OS pick an unused port, which is released again so the
            // script can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = Process.Start(new ProcessStartInfo("python3", string.Format(
                "stubs/sqlserver.py {0} \"{1}\" Repository/sql/codBgtOrigin.sql DAT/sql/actWay.sql",
                port, _dbFile)) { WorkingDirectory = root, UseShellExecute = false });
            // Polls every 100 ms; after 100 refused attempts (about ten seconds) the filter stops
            // catching and the SocketException escapes.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
            // Mono's System.Transactions can't complete a scope that a SqlClient connection joined.
            ConnectionString = "Server=127.0.0.1," + port + ";User Id=sa;Password=stand-in;Enlist=false";
            Mapper.Initialize(cfg => cfg.AddProfile<codBgtOriginProfile>());
        }

        public void Dispose()
        {
            // Waits for the process to end before deleting the file it was serving.
            _server.Kill();
            _server.WaitForExit();
            File.Delete(_dbFile);
        }
    }
}
