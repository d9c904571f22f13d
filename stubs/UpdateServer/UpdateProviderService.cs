// Stand-in for the update server of 002 MemoCommonUpdater: the service behind IUpdateProviderService.
// Per application ID it keeps, in <dataFolder>/<ApplicationID>/:
//   latest.txt       line 1 the latest version, line 2 its ZIP's file name, the rest its memo
//   files/<name>     the uploaded ZIPs (SetFileBytes); the one named in latest.txt is served
//   notify/<name>    the notice page (SetNotifyFileBytes), one file
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using MemoCommonUpdater.UpdateProvider;

namespace UpdateServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class UpdateProviderService : IUpdateProviderService
    {
        private readonly string _dataFolder;

        public UpdateProviderService(string dataFolder)
        {
            _dataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(_dataFolder);
        }

        private string appFolder(string applicationID, params string[] parts)
        {
            return Path.Combine(new[] { _dataFolder, applicationID }.Concat(parts).ToArray());
        }

        /// <summary>The latest version of the application, with its ZIP's file name and memo; false when none.</summary>
        public bool ReadLatest(string applicationID, out decimal version, out string fileName, out string memo)
        {
            version = 0; fileName = string.Empty; memo = string.Empty;
            string path = appFolder(applicationID, "latest.txt");
            if (!File.Exists(path)) return false;

            string[] lines = File.ReadAllLines(path);
            version = decimal.Parse(lines[0], CultureInfo.InvariantCulture);
            fileName = lines.Length > 1 ? lines[1] : string.Empty;
            memo = string.Join(Environment.NewLine, lines.Skip(2));
            return true;
        }

        private string latestZipPath(string applicationID)
        {
            if (!ReadLatest(applicationID, out _, out string fileName, out _) || fileName.Length == 0) return null;
            string path = appFolder(applicationID, "files", Path.GetFileName(fileName));
            return File.Exists(path) ? path : null;
        }

        public decimal GetLatestUpdateVersion(string ApplicationID)
        {
            ReadLatest(ApplicationID, out decimal version, out _, out _);
            return version;
        }

        public bool SetLatestUpdateVersion(string ApplicationID, decimal Version, string FileName, string UpdateMemo)
        {
            Directory.CreateDirectory(appFolder(ApplicationID));
            File.WriteAllText(appFolder(ApplicationID, "latest.txt"),
                Version.ToString(CultureInfo.InvariantCulture) + "\n" + (FileName ?? "") + "\n" + (UpdateMemo ?? ""));
            Console.WriteLine("{0}: version {1} ({2})", ApplicationID, Version, FileName);
            return true;
        }

        public int GetSizeOfUpdateFile(string ApplicationID)
        {
            string path = latestZipPath(ApplicationID);
            return path == null ? 0 : (int)new FileInfo(path).Length;
        }

        public UpdateFilePackage GetFileBytes(string ApplicationID, int StartByte, int GetBytes)
        {
            string path = latestZipPath(ApplicationID);
            if (path == null) return emptyPackage();

            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                long start = Math.Min(Math.Max(StartByte, 0), fs.Length);
                var buffer = new byte[Math.Max(0, Math.Min(GetBytes, fs.Length - start))];
                fs.Position = start;
                int read = 0;
                while (read < buffer.Length)
                {
                    int n = fs.Read(buffer, read, buffer.Length - read);
                    if (n == 0) break;
                    read += n;
                }
                return new UpdateFilePackage { FileName = Path.GetFileName(path), Contents = buffer, ExistsInServer = true };
            }
        }

        public bool SetFileBytes(string ApplicationID, UpdateFilePackage filePack)
        {
            if (filePack == null || filePack.Contents == null || string.IsNullOrEmpty(filePack.FileName)) return false;
            string dir = appFolder(ApplicationID, "files");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(filePack.FileName)), filePack.Contents);
            Console.WriteLine("{0}: ZIP {1} ({2} bytes)", ApplicationID, filePack.FileName, filePack.Contents.Length);
            return true;
        }

        public UpdateFilePackage GetNotyfyFileBytes(string ApplicationID)
        {
            string dir = appFolder(ApplicationID, "notify");
            string path = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault() : null;
            if (path == null) return emptyPackage();
            return new UpdateFilePackage { FileName = Path.GetFileName(path), Contents = File.ReadAllBytes(path), ExistsInServer = true };
        }

        public bool SetNotifyFileBytes(string ApplicationID, UpdateFilePackage filePack)
        {
            if (filePack == null || filePack.Contents == null || string.IsNullOrEmpty(filePack.FileName)) return false;
            string dir = appFolder(ApplicationID, "notify");
            Directory.CreateDirectory(dir);
            foreach (string old in Directory.GetFiles(dir)) File.Delete(old);
            File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(filePack.FileName)), filePack.Contents);
            Console.WriteLine("{0}: notice page {1} ({2} bytes)", ApplicationID, filePack.FileName, filePack.Contents.Length);
            return true;
        }

        private static UpdateFilePackage emptyPackage()
        {
            return new UpdateFilePackage { FileName = string.Empty, Contents = new byte[0], ExistsInServer = false };
        }

        // The contract pairs each operation with a Task form under the same action.
        public Task<decimal> GetLatestUpdateVersionAsync(string ApplicationID) => Task.FromResult(GetLatestUpdateVersion(ApplicationID));
        public Task<int> GetSizeOfUpdateFileAsync(string ApplicationID) => Task.FromResult(GetSizeOfUpdateFile(ApplicationID));
        public Task<UpdateFilePackage> GetFileBytesAsync(string ApplicationID, int StartByte, int GetBytes) => Task.FromResult(GetFileBytes(ApplicationID, StartByte, GetBytes));
        public Task<UpdateFilePackage> GetNotyfyFileBytesAsync(string ApplicationID) => Task.FromResult(GetNotyfyFileBytes(ApplicationID));
        public Task<bool> SetLatestUpdateVersionAsync(string ApplicationID, decimal Version, string FileName, string UpdateMemo) => Task.FromResult(SetLatestUpdateVersion(ApplicationID, Version, FileName, UpdateMemo));
        public Task<bool> SetFileBytesAsync(string ApplicationID, UpdateFilePackage filePack) => Task.FromResult(SetFileBytes(ApplicationID, filePack));
        public Task<bool> SetNotifyFileBytesAsync(string ApplicationID, UpdateFilePackage filePack) => Task.FromResult(SetNotifyFileBytes(ApplicationID, filePack));
    }
}
