/*
 * Lists the .lnk files directly inside a folder, opens each through the Windows Script Host shell,
 * and reports its full name, target path and target kind. The sequence is lazy, so nothing is read
 * until the caller iterates, and each shortcut is opened only when it is reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IWshRuntimeLibrary;
using Teldalia.Utility.IO.Models;
using Teldalia.Utility.IO.Models.Enums;

namespace Teldalia.Utility.IO.Helpers
{
	/// <summary>
	/// ショートカットの作成・操作などを行うメソッドを持つstaticクラス。
	/// </summary>
	public static class ShortcutHelper
	{
		/// <summary>
		/// リンクの対象を判定するためのデリゲード
		/// </summary>
		private static readonly Tuple<Predicate<string>, FileSystemType>[] ObjectTypeSelector = {
			new Tuple<Predicate<string>, FileSystemType>(File.Exists, FileSystemType.File),
			new Tuple<Predicate<string>, FileSystemType>(Directory.Exists, FileSystemType.Folder),
		};

		/// <summary>
		/// 指定したフォルダにあるショートカットをすべて取得します。
		/// </summary>
		/// <param name="containingFolder">ショートカットを検索するフォルダのパス。</param>
		/// <returns>取得したショートカットのプロパティリスト。</returns>
		public static IEnumerable<ShortcutProperty> GetShortcuts(string containingFolder)
		{
			var paths = Directory.EnumerateFiles(containingFolder, "*.lnk");
			var shell = new WshShell();
			foreach (string path in paths) {
				// CreateShortcut on an existing .lnk path loads that shortcut for reading; nothing
				// is saved back here.
				IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(path);
				yield return new ShortcutProperty {
					FullName = shortcut.FullName,
					TargetPath = shortcut.TargetPath,
					Type = GetObjectType(shortcut.TargetPath),
				};
			}
		}

		/// <summary>
		/// File.Exists is false for directories, so at most one entry matches; a target that is
		/// missing, or empty as for non-file shortcuts, yields null rather than
		/// FileSystemType.None.
		/// </summary>
		private static FileSystemType? GetObjectType(string targetPath)
			=> ObjectTypeSelector.SingleOrDefault(x => x.Item1(targetPath))?.Item2;
	}
}
