using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Xunit;

namespace DoNotSpy11.Tests
{
    /// <summary>
    /// The update search against the web stand-in, run as the program's http_proxy.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// version.txt and the other served files are copied into this per-test temp folder, so
        /// tests can overwrite them without touching the originals under stubs.
        /// </summary>
        private readonly string _web = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly Process _webStub;

        public UpdaterTests()
        {
            var stubs = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The search walks up from the test binaries until it finds stubs/webstub.py. If no
            // ancestor has it, Parent becomes null and the loop throws.
            while (!File.Exists(Path.Combine(stubs.FullName, "stubs", "webstub.py")))
            {
                stubs = stubs.Parent;
            }

            Directory.CreateDirectory(Path.Combine(_web, "DoNotSpy11"));
            foreach (var file in Directory.GetFiles(Path.Combine(stubs.FullName, "stubs", "web", "DoNotSpy11")))
            {
                File.Copy(file, Path.Combine(_web, "DoNotSpy11", Path.GetFileName(file)));
            }

            // Binding to port 0 lets the system pick a free loopback port. The listener is stopped
            // at once so that the python3 process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _webStub = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(stubs.FullName, "stubs", "webstub.py")}\" {port} \"{_web}\"") { UseShellExecute = false });
            // The loop tries up to 50 connections 100 ms apart, waiting about five seconds for the
            // server to accept. After that the constructor continues either way.
            for (var tries = 0; tries < 50; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }

            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            // Dispose ends the python3 process started for this test instance.
            _webStub.Kill();
        }

        [Fact]
        public void HigherOfferedVersionIsAnUpdateWithItsChangeLogAndTheUnsignedInstallerIsRefused()
        {
            var frmUpdate = new FrmUpdate(null, true);
            var updater = new Updater(null, frmUpdate, false);
            File.WriteAllText(Path.Combine(_web, "DoNotSpy11", "version.txt"), "1.0.0.1");
            var canDownload = false;

            Assert.True(updater.UpdateIsAvailable());
            Assert.StartsWith("Version 1.1.0.0" + Environment.NewLine + "- New tweaks", updater.GetChangelog());
            // The third constructor argument selects the German changelog. Both changelogs begin
            // with the same served version line.
            Assert.StartsWith("Version 1.1.0.0" + Environment.NewLine + "- Neue Tweaks", new Updater(null, frmUpdate, true).GetChangelog());
            var url = updater.GetUpdateUrl(ref canDownload);
            Assert.True(canDownload);
            updater.DownloadUpdateExecutable(url);
            // GetUpdateUrl reports that a download is possible, but the served installer does not
            // pass the check, so no DoNotSpy11-Setup.exe is left in the temp folder.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "DoNotSpy11-Setup.exe")));

            File.WriteAllText(Path.Combine(_web, "DoNotSpy11", "version.txt"), new AssemblyInfo().AssemblyVersion);
            Assert.False(updater.UpdateIsAvailable());
        }

        [Fact]
        public void FileSignedWithAKeyVerifiesAndTheSameFileChangedByOneByteDoesNot()
        {
            var rsa = new RSACryptoServiceProvider(1024);
            var path = Path.Combine(_web, "installer.exe");
            var bytes = new byte[] { 77, 90, 1, 2, 3 };
            File.WriteAllBytes(path, bytes);
            string signature;
            using (var stream = File.OpenRead(path))
            {
                // The signature is made with the private key parameters and checked with only the
                // public key XML, which is the split an update check depends on.
                signature = Convert.ToBase64String(RsaHelper.HashAndSignBytes(stream, rsa.ExportParameters(true)));
            }

            Assert.True(RsaHelper.VerifyFileSignature(signature, path, rsa.ToXmlString(false)));
            // Incrementing the last byte changes the hash, so the unchanged signature must fail
            // verification.
            bytes[4]++;
            File.WriteAllBytes(path, bytes);
            Assert.False(RsaHelper.VerifyFileSignature(signature, path, rsa.ToXmlString(false)));
        }
    }
}
