/*
 * Drives the update-upload form end to end against a real update server run in a separate process.
 * ServerFixture starts that server once for the test class on a free loopback port and can read
 * back what it stored. Each test instance points the application's settings and its shared service
 * client at the server, then opens UploaderForm, fills its controls, clicks upload and closes the
 * message boxes this raises. Results are checked through the service client and through the
 * server's own data folder. Application helpers for settings, service setup, file access and
 * number parsing are reached through reflection, several of them non-public.
 */
extern alias UpdateServer;

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MemoCommonUpdater;
using MemoCommonUpdater.UpdateProvider;
using Xunit;
using Server = UpdateServer::UpdateServer;

namespace MemoCommonUpdater.Tests
{
    /// <summary>
    /// One stand-in server for the class, run as its own process on a free loopback port (as the README
    /// starts it); the uploader's shared client is pointed at it through the ServiceURL setting and
    /// ServiceAccess.InitializeWcfService, as Program does.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// A fresh folder under the temp path for each fixture holds the server's data; Dispose
        /// deletes it.
        /// </summary>
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "mcu-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        readonly Process _process;

        public ServerFixture()
        {
            // Binding to port 0 lets the operating system pick a free port, which is read and
            // released so the server can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string exe = typeof(Server.Program).Assembly.Location;
            // The server assembly is started under mono with the port and data folder as its two
            // arguments; standard output is redirected so the address line can be read.
            _process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + DataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // The server prints its address once the host is open; the rest of its log is drained.
            string line = _process.StandardOutput.ReadLine();
            // The rest of the output is read on a background thread so the server is not held up
            // once the pipe buffer fills.
            new Thread(() => _process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            // A null line means the process ended without printing; any first line without the
            // expected prefix also counts as a failed start, and the process is killed.
            if (line == null || !line.StartsWith("UpdateProviderService: "))
            {
                _process.Kill();
                throw new InvalidOperationException("the update server did not start: " + line);
            }
            // The service address is everything after the prefix.
            Url = line.Substring("UpdateProviderService: ".Length);
        }

        /// <summary>What the server holds as the latest version, read from its data folder by its own code.</summary>
        public bool ReadLatest(string appID, out decimal version, out string fileName, out string memo)
        {
            // Builds a separate service object over the same data folder, so this reads the files
            // the running process wrote instead of asking it through the client.
            return new Server.UpdateProviderService(DataFolder).ReadLatest(appID, out version, out fileName, out memo);
        }

        public void Dispose()
        {
            // Waiting for exit after the kill makes sure the process is gone before its folder is
            // deleted.
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }

    public class UploaderFormTests : IClassFixture<ServerFixture>, IDisposable
    {
        static readonly Assembly App = typeof(UploaderForm).Assembly;
        static readonly Type ServiceAccess = App.GetType("MemoCommonUpdater.Svc.ServiceAccess");
        /// <summary>
        /// Settings.Default is fetched once; setSetting writes to it through its string indexer.
        /// </summary>
        static readonly object Settings = App.GetType("MemoCommonUpdater.Properties.Settings")
            .GetProperty("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null);

        readonly ServerFixture _server;
        readonly string _work = Path.Combine(Path.GetTempPath(), "mcu-work-" + Guid.NewGuid().ToString("N"));

        public UploaderFormTests(ServerFixture server)
        {
            _server = server;
            Directory.CreateDirectory(_work);
            // ja-JP uses '.' as the decimal separator, so version texts such as 1.021 parse as
            // written.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
            WindowsFormsSynchronizationContext.AutoInstall = false;  // as Program.Main does
            // Each test instance writes ServiceURL and then rebuilds the shared client, which
            // InitializeWcfService creates from that setting.
            setSetting("ServiceURL", server.Url);
            initializeWcfService();
        }

        public void Dispose()
        {
            Directory.Delete(_work, true);
            // The form keeps its copy of the notice under Application.StartupPath\NotyfyHtml\<appID>,
            // which under the test host is the host's own folder.
            string htmlRoot = Path.Combine(Application.StartupPath, "NotyfyHtml");
            // Only the two application IDs used here are removed, and the root only if it ends up
            // empty, so entries already there stay.
            foreach (string appID in new[] { "memo-upload", "memo-refuse" })
                if (Directory.Exists(Path.Combine(htmlRoot, appID))) Directory.Delete(Path.Combine(htmlRoot, appID), true);
            if (Directory.Exists(htmlRoot) && !Directory.EnumerateFileSystemEntries(htmlRoot).Any()) Directory.Delete(htmlRoot);
        }

        static void setSetting(string name, object value)
        {
            // The settings object's string indexer is the property named Item that takes one
            // string parameter.
            Settings.GetType().GetProperty("Item", new[] { typeof(string) }).SetValue(Settings, value, new object[] { name });
        }

        static void initializeWcfService()
        {
            ServiceAccess.GetMethod("InitializeWcfService", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        static UpdateProviderServiceClient client()
        {
            // The shared client sits in a non-public static field, so this returns whatever
            // InitializeWcfService stored last.
            return (UpdateProviderServiceClient)ServiceAccess.GetField("MyWcfService", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        static decimal toDecimal(object value)
        {
            return (decimal)App.GetType("MemoCommonUpdater.Lib.ConvUtils").GetMethod("ToDecimal").Invoke(null, new[] { value });
        }

        static T find<T>(Form form, string name) where T : Control
        {
            // The search includes nested controls, and Single throws if the name is missing or
            // appears more than once.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Opens the form for the application ID (as the AppID setting gives it) and returns it shown.</summary>
        static UploaderForm openForm(string appID)
        {
            setSetting("AppID", appID);
            var form = new UploaderForm();
            form.Show();
            // DoEvents handles the messages queued by Show before the test reads the controls.
            Application.DoEvents();
            return form;
        }

        /// <summary>Runs the action, closing every message box it opens; returns how many it opened.</summary>
        static int closeBoxes(Action action)
        {
            int boxes = 0;
            // A Windows Forms timer ticks through the message loop that a modal box runs, so every
            // 100 ms each modal form open at that moment is counted and closed, and action can
            // return.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        boxes++;
                        f.Close();
                    }
                };
                timer.Start();
                action();
                timer.Stop();
            }
            return boxes;
        }

        static int clickUpload(UploaderForm form)
        {
            return closeBoxes(() => find<Button>(form, "BeginUploadButton").PerformClick());
        }

        string makeZip()
        {
            string zip = Path.Combine(_work, "update_test.zip");
            using (var z = new Ionic.Zip.ZipFile())
            {
                z.AddEntry("bin/app.txt", "最新版");
                var data = new byte[2 * 1024 * 1024];  // does not compress: the ZIP is over 2 MB
                // Random(1) yields the same bytes on every run, so each test builds the same ZIP.
                new Random(1).NextBytes(data);
                z.AddEntry("bin/data.bin", data);
                z.Save(zip);
            }
            return zip;
        }

        static string text(byte[] utf8)
        {
            using (var r = new StreamReader(new MemoryStream(utf8), Encoding.UTF8)) return r.ReadToEnd();
        }

        void seed(string appID, decimal version, string noticeHtml)
        {
            // Seeding through the client sets a known current version, file name, memo and notice
            // before the form is opened.
            client().SetLatestUpdateVersion(appID, version, "old.zip", "old memo");
            client().SetNotifyFileBytes(appID, new UpdateFilePackage { FileName = "index.htm", Contents = Encoding.UTF8.GetBytes(noticeHtml) });
        }

        [Fact]
        public void Upload_StoresZipVersionMemoAndNotice_AndFormShowsNewVersion()
        {
            seed("memo-upload", 1.020m, "<p>旧お知らせ</p>");
            string zip = makeZip();

            using (var form = openForm("memo-upload"))
            {
                Assert.Equal("現在のバージョン：1.020", find<Label>(form, "CurrentVersionLabel").Text);
                Assert.Equal("<p>旧お知らせ</p>", find<TextBox>(form, "NotifyHTML").Text);

                // The path is wrapped in quotes, so this checks that the form accepts a quoted
                // path.
                find<TextBox>(form, "ZipFilePath").Text = "\"" + zip + "\"";
                find<TextBox>(form, "VersionNumber").Text = "1.021";
                find<TextBox>(form, "UpdateMemo").Text = "不具合修正";
                find<TextBox>(form, "NotifyHTML").Text = "<p>新しいお知らせ</p>";

                // Holding a second read handle on the ZIP checks that the upload can still read
                // it.
                using (File.OpenRead(zip))  // the ZIP is open for reading in another program
                    Assert.Equal(1, clickUpload(form));  // the success box

                Assert.True(_server.ReadLatest("memo-upload", out decimal version, out string fileName, out string memo));
                Assert.Equal(1.021m, version);
                Assert.Equal("update_test.zip", fileName);
                Assert.Equal("不具合修正", memo);
                // The stored file is fetched as one block of its full reported size and compared
                // byte for byte with the local ZIP.
                int size = client().GetSizeOfUpdateFile("memo-upload");
                Assert.Equal(File.ReadAllBytes(zip), client().GetFileBytes("memo-upload", 0, size).Contents);
                Assert.Equal("<p>新しいお知らせ</p>", text(client().GetNotyfyFileBytes("memo-upload").Contents));

                // reloaded from the server
                Assert.Equal("現在のバージョン：1.021", find<Label>(form, "CurrentVersionLabel").Text);
                // An empty indicator follows a finished upload, whereas a refused one leaves
                // '...'.
                Assert.Equal("", find<Label>(form, "IndicatorLabel").Text);
            }
        }

        [Fact]
        public void Upload_IsRefused_ForVersionNotAboveCurrent_OrEmptyOrMissingZip()
        {
            seed("memo-refuse", 1.020m, "<p>お知らせ</p>");
            string zip = makeZip();
            // Two versions that are not above 1.020 (equal to it, and 1.01 below it), then two bad
            // ZIP paths (empty and nonexistent) paired with the otherwise valid version 1.1.
            var cases = new[]
            {
                new { Zip = zip, Version = "1.020" },
                new { Zip = zip, Version = "1.01" },
                new { Zip = "", Version = "1.1" },
                new { Zip = Path.Combine(_work, "missing.zip"), Version = "1.1" },
            };

            using (var form = openForm("memo-refuse"))
            {
                foreach (var c in cases)
                {
                    find<TextBox>(form, "ZipFilePath").Text = c.Zip;
                    find<TextBox>(form, "VersionNumber").Text = c.Version;
                    find<TextBox>(form, "NotifyHTML").Text = "<p>送られない</p>";

                    Assert.Equal(1, clickUpload(form));  // the "check your input" box
                    Assert.Equal("...", find<Label>(form, "IndicatorLabel").Text);
                }
            }

            // Nothing reached the server: the version, the empty file and the old notice stay,
            // although every case put new notice text in the form.
            Assert.Equal(1.020m, client().GetLatestUpdateVersion("memo-refuse"));
            Assert.Equal(0, client().GetSizeOfUpdateFile("memo-refuse"));
            Assert.Equal("<p>お知らせ</p>", text(client().GetNotyfyFileBytes("memo-refuse").Contents));
        }

        [Fact]
        public void FileHelpers_ReadFileOpenElsewhere_AndReportAFailedTextWrite()
        {
            string path = Path.Combine(_work, "memo.txt");
            File.WriteAllText(path, "メモ");
            byte[] bytes = File.ReadAllBytes(path);
            Type textFile = App.GetType("MemoCommonUpdater.Lib.TextFileManager");
            // TextFileManager is built from the path and the ReadWrite value of its nested
            // FileOpenModeEnum.
            object manager = Activator.CreateInstance(textFile, path, Enum.Parse(textFile.GetNestedType("FileOpenModeEnum"), "ReadWrite"));

            // Reading must succeed while another handle holds the file open for reading.
            using (File.OpenRead(path))
                Assert.Equal(bytes, App.GetType("MemoCommonUpdater.Lib.PathUtils")
                    .GetMethod("GetByteArrayFromFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { path }));
            // FileShare.None blocks every other access, so WriteFile must show exactly one error
            // box and return false.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))  // locked: the error box, then false
                Assert.Equal(1, closeBoxes(() => Assert.False((bool)textFile.GetMethod("WriteFile").Invoke(manager, null))));
        }

        [Fact]
        public void InitializeWcfService_TakesServiceUrl_AndFallsBackWhenItIsBlank()
        {
            // The fixture's address is checked first; the finally block puts it back so later
            // tests in the class still reach the running server.
            Assert.Equal(new Uri(_server.Url), client().Endpoint.Address.Uri);
            try
            {
                setSetting("ServiceURL", "  ");
                initializeWcfService();
                // A whitespace-only ServiceURL makes the client fall back to a built-in address.
                Assert.Equal(new Uri("http://www.updates.example/MemoCommonUpdater/UpdateProviderService.svc"), client().Endpoint.Address.Uri);
            }
            finally
            {
                setSetting("ServiceURL", _server.Url);
                initializeWcfService();
            }
        }

        [Fact]
        public void ToDecimal_ReadsVersionText_AndGivesZeroForEmptyOrBadValues()
        {
            Assert.Equal(1.021m, toDecimal("1.021"));
            // 1.02 and 1.020 give equal decimals, so trailing zeros in a version text don't
            // matter.
            Assert.Equal(toDecimal("1.020"), toDecimal("1.02"));
            // Null and empty input both give 0 rather than throwing.
            foreach (object bad in new object[] { null, "" })
                Assert.Equal(0m, toDecimal(bad));
        }
    }
}
