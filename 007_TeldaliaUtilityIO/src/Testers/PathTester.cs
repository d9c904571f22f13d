using System.IO;
using Teldalia.Utility.IO.Models;
using Teldalia.Utility.IO.Models.Enums;

namespace Teldalia.Utility.IO.Testers
{
	/// <summary>
	/// フルパスで比較するメソッドを含むstaticクラス。
	/// </summary>
	public static class PathTester
	{
		/// <summary>
		/// 引数に指定した2つのファイルが等しいかどうかを取得します。
		/// 相対パスなどフルパスでない場合は、GetFullPath メソッドによってフルパス化してから比較が行われます。
		/// Windows のパスと同じく、大文字と小文字は区別しません。
		/// </summary>
		/// <param name="source">比較する1つ目のパス。</param>
		/// <param name="target">比較する2つ目のパス。</param>
		/// <returns>比較結果。</returns>
		public static bool Equals(string source, string target)
			=> string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), System.StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// パスが表す要素の種類 (ファイル、ディレクトリ) を取得します。
		/// </summary>
		/// <param name="path">種類を取得する対象のパス。</param>
		/// <returns>取得したファイルの種類。</returns>
		public static FileSystemType GetFileSystemType(string path)
		{
			// File.Exists is false for a directory, so a folder path falls through to the second
			// check.
			if (File.Exists(path)) {
				return FileSystemType.File;
			} else if (Directory.Exists(path)) {
				return FileSystemType.Folder;
			}
			// Missing paths, invalid paths and null all end here, since both Exists calls return
			// false instead of throwing.
			return FileSystemType.None;
		}
	}
}
