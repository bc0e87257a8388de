/*
 * Hosts an UpdateServer on a loopback port over a temp folder laid out as product/version/file,
 * and builds test inputs: repeatable byte content, compiled updater assemblies and a message pump
 * for waiting. Start chooses the port only once, creates the server only when none is running, and
 * saves the server URL into the controller's settings. Dispose drops the server but keeps Port, so
 * a later Start serves the same folder on the same URL.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Privolix.Framework;
using Xunit;

namespace Privolix.Tests
{
    /// <summary>
    /// The update server stand-in on a free loopback port, serving a folder the test fills.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        /// <summary>
        /// Null until Start; Dispose sets it back to null so a later Start can create a fresh
        /// server.
        /// </summary>
        private UpdateServer.UpdateServer m_Server;

        internal TestServer()
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "privolix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);
        }

        internal string Folder { get; private set; }

        internal int Port { get; private set; }

        internal UpdateServer.UpdateServer Server
        {
            get { return this.m_Server; }
        }

        internal void AddFile(Guid product, string version, string fileName, byte[] content)
        {
            // Files go to Folder/product/version/fileName.
            string folder = Path.Combine(this.Folder, product.ToString(), version);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, fileName), content);
        }

        /// <summary>Starts serving and points the controller's stored settings at it.</summary>
        internal TestServer Start(FrameworkController controller)
        {
            // A Port of zero means none has been chosen yet. Binding to port 0 lets the system
            // pick a free port, which is read and then released for the server to bind.
            if (this.Port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                this.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            if (this.m_Server == null)
            {
                this.m_Server = new UpdateServer.UpdateServer(this.Folder, this.Port);
            }
            controller.Settings.ServerUrl = "http://127.0.0.1:" + this.Port + "/";
            // Saving persists the URL, so the stored settings point at this port and not only the
            // object in memory.
            LocalStoreWrapper.SaveSettings(controller.Settings);
            return this;
        }

        public void Dispose()
        {
            if (this.m_Server != null)
            {
                this.m_Server.Dispose();
                this.m_Server = null;
            }
        }

        /// <summary>Random bytes that don't compress, or text that does.</summary>
        internal static byte[] Content(int length, bool compressible)
        {
            byte[] content = new byte[length];
            // Seeding Random with the length makes equal lengths give equal bytes, so content
            // repeats from run to run.
            new Random(length).NextBytes(content);
            for (int index = 0; compressible && index < length; index++)
            {
                // Each byte is mapped to a, b or c; for example, 200 % 3 is 2, which gives 'c'.
                // The three-letter alphabet is what makes the content compress.
                content[index] = (byte)('a' + content[index] % 3);
            }
            return content;
        }

        /// <summary>
        /// A product updater assembly: it backs up version.txt and writes the new version there.
        /// </summary>
        internal static byte[] UpdaterAssembly(string version)
        {
            return File.ReadAllBytes(UpdaterAssemblyFile(version, true));
        }

        /// <summary>
        /// The updater assembly as a file; its VerifyUpdate answers verifies.
        /// </summary>
        internal static string UpdaterAssemblyFile(string version, bool verifies)
        {
            // The version is spliced into a string literal, and verifies becomes "True" or "False"
            // compared with "True". For example, false yields return "False" == "True", so
            // VerifyUpdate returns a constant.
            string source = @"
using System.IO;
public class SampleUpdater : Privolix.Framework.Updates.PrivolixProductUpdater
{
    public override void PerformUpdate(string folder) { File.WriteAllText(Path.Combine(folder, ""version.txt""), """ + version + @"""); }
    public override bool VerifyUpdate(string folder) { return """ + verifies + @""" == ""True""; }
    public override void EnsureRegistration(string folder) { }
    public override string[] FilesToBackup(string folder) { return new string[] { Path.Combine(folder, ""version.txt"") }; }
    public override void UndoUpdate(string folder) { }
}";
            // The framework assembly is referenced so PrivolixProductUpdater resolves; no key pair
            // is passed, so the result is unsigned.
            return Compile(source, null, typeof(FrameworkController).Assembly.Location);
        }

        /// <summary>Compiles an assembly, signed with the key pair when one is given.</summary>
        internal static string Compile(string source, byte[] keyPair, params string[] references)
        {
            // A random name in the shared temp folder keeps compiled files from different calls
            // apart.
            string output = Path.Combine(Path.GetTempPath(), "privolix-tests", Guid.NewGuid().ToString("N") + ".dll");
            CompilerParameters parameters = new CompilerParameters(references, output);
            if (keyPair != null)
            {
                // The key pair is written beside the output as a .snk file and handed to the
                // compiler through -keyfile.
                File.WriteAllBytes(output + ".snk", keyPair);
                parameters.CompilerOptions = "-keyfile:\"" + output + ".snk\"";
            }
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            // Any compile error fails the calling test here.
            Assert.False(results.Errors.HasErrors);
            return output;
        }

        /// <summary>Runs the window messages until the condition holds.</summary>
        internal static void PumpUntil(Func<bool> condition)
        {
            // After 60 seconds, Assert.True fails the test with "timed out".
            DateTime limit = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < limit, "timed out");
                // DoEvents handles pending window messages, so work queued on the UI thread can
                // run while waiting; the sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
