// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary: WshShell, IWshShortcut),
// which can't be had off Windows. Only what 007 ShortcutHelper calls: CreateShortcut(path) reads
// the target of an existing .lnk file from its Shell Link data.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink) => new WshShortcut(pathLink);
    }

    internal class WshShortcut : IWshShortcut
    {
        private const int HasLinkTargetIDList = 0x1;
        private const int HasLinkInfo = 0x2;
        private const int VolumeIDAndLocalBasePath = 0x1;

        public string FullName { get; }
        public string TargetPath { get; } = "";

        public WshShortcut(string pathLink)
        {
            FullName = Path.GetFullPath(pathLink);
            if (File.Exists(FullName)) {
                TargetPath = ReadTarget(File.ReadAllBytes(FullName));
            }
        }

        // Shell Link layout: a 76-byte header (LinkFlags at 0x14), the ID list when flagged
        // (a 2-byte size, then the list), then LinkInfo with the local base path and its suffix.
        private static string ReadTarget(byte[] data)
        {
            if (data.Length < 0x4C || BitConverter.ToInt32(data, 0) != 0x4C) {
                return "";
            }
            int flags = BitConverter.ToInt32(data, 0x14);
            int pos = 0x4C;
            if ((flags & HasLinkTargetIDList) != 0) {
                pos += 2 + BitConverter.ToUInt16(data, pos);
            }
            if ((flags & HasLinkInfo) == 0 || pos + 0x1C > data.Length) {
                return "";
            }
            int headerSize = BitConverter.ToInt32(data, pos + 4);
            int infoFlags = BitConverter.ToInt32(data, pos + 8);
            if ((infoFlags & VolumeIDAndLocalBasePath) == 0) {
                return "";
            }
            if (headerSize >= 0x24 && BitConverter.ToInt32(data, pos + 0x1C) != 0) {
                return ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x1C), Encoding.Unicode)
                    + ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x20), Encoding.Unicode);
            }
            return ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x10), Encoding.Default)
                + ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x18), Encoding.Default);
        }

        private static string ReadString(byte[] data, int start, Encoding encoding)
        {
            int width = encoding == Encoding.Unicode ? 2 : 1;
            int end = start;
            while (end + width <= data.Length && (data[end] != 0 || (width == 2 && data[end + 1] != 0))) {
                end += width;
            }
            return encoding.GetString(data, start, end - start);
        }
    }
}
