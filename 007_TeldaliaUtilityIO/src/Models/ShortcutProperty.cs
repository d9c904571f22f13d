using System;
using Teldalia.Utility.IO.Models.Enums;

namespace Teldalia.Utility.IO.Models
{
	/// <summary>
	/// ショートカットのプロパティを格納するクラス。
	/// </summary>
	public class ShortcutProperty
	{
		/// <summary>
		/// ショートカットのファイル名を取得するか設定します。
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// ショートカットの対象を表すパスを取得するか設定します。
		/// </summary>
		public string TargetPath { get; set; }

		/// <summary>
		/// ショートカットの種類を取得するか設定します。
		/// </summary>
		public FileSystemType? Type { get; set; }
	}
}
