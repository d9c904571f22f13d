/*
 * Tests Teldalia.Utility.IO helpers in a temporary folder made for each test: PathTester's
 * comparison and type detection, XML and binary serializer round trips with their empty and
 * missing cases, and ShortcutHelper reading shortcut files that MakeLink writes byte by byte.
 * Dispose removes the folder and everything written into it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Teldalia.Utility.IO.Helpers;
using Teldalia.Utility.IO.Models.Enums;
using Teldalia.Utility.IO.Serializers;
using Teldalia.Utility.IO.Testers;
using Xunit;

namespace TeldaliaTrafficLane.Tests
{
    public class UtilityIOTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "io-" + Guid.NewGuid().ToString("N"));

        public UtilityIOTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Public settable properties and [Serializable] let the same type go through both the XML
        /// and the binary serializer.
        /// </summary>
        [Serializable]
        public class Sample
        {
            public string Name { get; set; }
            public int[] Values { get; set; }
        }

        [Fact]
        public void PathTesterComparesFullPathsAndTellsTypes()
        {
            var file = Path.Combine(folder, "a.txt");
            File.WriteAllText(file, "x");

            // The second path climbs out of a sub folder that does not exist, so equality is
            // decided on normalized full paths, not on the disk.
            Assert.True(PathTester.Equals(file, Path.Combine(folder, "sub", "..", "a.txt")));
            Assert.False(PathTester.Equals(file, Path.Combine(folder, "b.txt")));
            Assert.Equal(FileSystemType.File, PathTester.GetFileSystemType(file));
            Assert.Equal(FileSystemType.Folder, PathTester.GetFileSystemType(folder));
            // A path that does not exist gives None instead of throwing.
            Assert.Equal(FileSystemType.None, PathTester.GetFileSystemType(Path.Combine(folder, "none")));
        }

        [Fact]
        public void SerializersRoundTrip()
        {
            var sample = new Sample { Name = "区画線", Values = new[] { 1, 2, 3 } };
            // sub is not created beforehand, so Save has to make the folder.
            var path = Path.Combine(folder, "sub", "sample.bin");

            var fromXml = TextSerializer.FromXml<Sample>(TextSerializer.ToXml(sample));
            BinarySerializer.Save(sample, path);
            var fromBinary = BinarySerializer.Load<Sample>(path);

            foreach (var copy in new[] { fromXml, fromBinary }) {
                Assert.Equal(sample.Name, copy.Name);
                Assert.Equal(sample.Values, copy.Values);
            }
            // Null in gives an empty string, and whitespace XML or a missing file gives null
            // instead of throwing.
            Assert.Equal(string.Empty, TextSerializer.ToXml<Sample>(null));
            Assert.Null(TextSerializer.FromXml<Sample>(" "));
            Assert.Null(BinarySerializer.Load<Sample>(Path.Combine(folder, "missing.bin")));
        }

        [Fact]
        public void GetShortcutsReadsTargetsOfLinkFiles()
        {
            var target = Path.Combine(folder, "target.txt");
            File.WriteAllText(target, "x");
            var missing = Path.Combine(folder, "gone.txt");
            // Three links: one to a file with an ID list, one to a folder without one, and one to
            // a file that does not exist.
            File.WriteAllBytes(Path.Combine(folder, "file.lnk"), MakeLink(target, true));
            File.WriteAllBytes(Path.Combine(folder, "folder.lnk"), MakeLink(folder, false));
            File.WriteAllBytes(Path.Combine(folder, "missing.lnk"), MakeLink(missing, true));

            var shortcuts = ShortcutHelper.GetShortcuts(folder).ToDictionary(s => Path.GetFileName(s.FullName));

            Assert.Equal(3, shortcuts.Count);
            Assert.Equal(target, shortcuts["file.lnk"].TargetPath);
            Assert.Equal(FileSystemType.File, shortcuts["file.lnk"].Type);
            Assert.Equal(folder, shortcuts["folder.lnk"].TargetPath);
            Assert.Equal(FileSystemType.Folder, shortcuts["folder.lnk"].Type);
            Assert.Equal(missing, shortcuts["missing.lnk"].TargetPath);
            // The link to the absent file still reports its path, but Type is null.
            Assert.Null(shortcuts["missing.lnk"].Type);
            Assert.Equal(Path.Combine(folder, "file.lnk"), shortcuts["file.lnk"].FullName);
        }

        // A Shell Link file: header, an optional ID list, and LinkInfo holding the local base
        // path, split here into a base path and a common path suffix.
        private static byte[] MakeLink(string targetPath, bool withIdList)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(0x4C);
            w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            w.Write(0x2 | (withIdList ? 0x1 : 0));
            w.Write(new byte[0x4C - 0x18]);
            if (withIdList) {
                w.Write((ushort)6);
                w.Write(new byte[] { 4, 0, 0x1F, 0x50, 0, 0 });
            }
            // Splitting after the last '/' puts the folder with its trailing separator in basePath
            // and the file name in suffix: for /tmp/x/target.txt, basePath is /tmp/x/ and suffix
            // is target.txt, each null-terminated.
            var split = targetPath.LastIndexOf('/') + 1;
            var basePath = Encoding.Default.GetBytes(targetPath.Substring(0, split) + "\0");
            var suffix = Encoding.Default.GetBytes(targetPath.Substring(split) + "\0");
            const int header = 0x1C, volume = 0x10;
            // The LinkInfo size is the fixed header plus the volume block plus both strings. The
            // offsets that follow point at the volume block, the base path and the suffix, in that
            // order.
            w.Write(header + volume + basePath.Length + suffix.Length);
            w.Write(header);
            w.Write(1);
            w.Write(header);
            w.Write(header + volume);
            w.Write(0);
            w.Write(header + volume + basePath.Length);
            // The volume block holds only its own size followed by zeros, filling exactly volume
            // bytes before the base path.
            w.Write(volume);
            w.Write(new byte[volume - 4]);
            w.Write(basePath);
            w.Write(suffix);
            return stream.ToArray();
        }
    }
}
