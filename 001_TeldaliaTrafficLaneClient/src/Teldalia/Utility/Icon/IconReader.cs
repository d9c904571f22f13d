/*
 * Asks the Windows shell for the icon of a file or folder path and turns it into a frozen WPF
 * ImageSource. Both public methods only build a flag word from their enum arguments and pass it to
 * GetIcon. GetIcon makes the single SHGetFileInfo call, converts the returned icon handle and then
 * destroys it. A failed lookup yields null rather than an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Teldalia.Utility.Icon
{
    /// <summary>
    /// シェルが表示するファイルとフォルダのアイコンを ImageSource として読み込みます（shell32 の SHGetFileInfo）。
    /// </summary>
    public static class IconReader
    {
        /// <summary>
        /// アイコンの大きさです（値は SHGetFileInfo のフラグ）。
        /// </summary>
        public enum IconSize : uint
        {
            /// <summary>シェルのアイコンサイズ (SHGFI_SHELLICONSIZE)</summary>
            SystemIconSize = 0x000000004,
        }

        /// <summary>
        /// フォルダアイコンの種類です（値は SHGetFileInfo のフラグ）。
        /// </summary>
        public enum FolderType : uint
        {
            /// <summary>開いたフォルダ (SHGFI_OPENICON)</summary>
            Open = 0x000000002,
        }

        /// <summary>
        /// The enum values are combined with these flags by bitwise OR into one uFlags word.
        /// </summary>
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_LINKOVERLAY = 0x000008000;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// The sequential layout with Unicode strings matches the wide-character call chosen by
        /// CharSet.Unicode on the import. Its marshalled size is passed as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// An icon handle returned in hIcon belongs to the caller and has to be released through
        /// this call.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// フォルダのアイコンを取得します。
        /// </summary>
        /// <param name="size">大きさ</param>
        /// <param name="folderType">種類</param>
        /// <param name="path">フォルダのパス</param>
        /// <returns>アイコン（取得できない場合は null）</returns>
        public static ImageSource GetFolderIcon(IconSize size, FolderType folderType, string path)
        {
            // フォルダの属性で取得するので、アクセスできないフォルダでもアイコンが得られる
            return GetIcon(path, FILE_ATTRIBUTE_DIRECTORY, SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (uint)size | (uint)folderType);
        }

        /// <summary>
        /// ファイルのアイコンを取得します。
        /// </summary>
        /// <param name="path">ファイルのパス</param>
        /// <param name="size">大きさ</param>
        /// <param name="linkOverlay">ショートカットの矢印を重ねるか</param>
        /// <returns>アイコン（取得できない場合は null）</returns>
        public static ImageSource GetFileIcon(string path, IconSize size, bool linkOverlay)
        {
            // ショートカットはリンク先のアイコンになるよう、実際のファイルから取得する
            var flags = SHGFI_ICON | (uint)size;
            // With the overlay and SystemIconSize, the flags are 0x100 | 0x4 | 0x8000 = 0x8104.
            if (linkOverlay)
            {
                flags |= SHGFI_LINKOVERLAY;
            }

            return GetIcon(path, FILE_ATTRIBUTE_NORMAL, flags);
        }

        private static ImageSource GetIcon(string path, uint attributes, uint flags)
        {
            var info = new SHFILEINFO();
            var result = SHGetFileInfo(path, attributes, ref info, (uint)Marshal.SizeOf(info), flags);
            // A zero return value or a zero handle both mean there is no icon to convert, so the
            // method returns null before it touches any handle.
            if (result == IntPtr.Zero || info.hIcon == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                // Int32Rect.Empty converts the whole icon, and the empty size options keep its
                // native pixel size.
                var source = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // 別スレッドからも使えるよう固定する
                source.Freeze();
                return source;
            }
            finally
            {
                // This runs even if the conversion throws, so the native handle is released on
                // every path past the null check.
                DestroyIcon(info.hIcon);
            }
        }
    }
}
