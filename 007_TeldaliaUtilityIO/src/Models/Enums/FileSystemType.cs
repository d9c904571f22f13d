namespace Teldalia.Utility.IO.Models.Enums
{
	/// <summary>
	/// ファイル・フォルダの種類を表す列挙型。
	/// </summary>
	public enum FileSystemType
	{
		/// <summary>
		/// 該当するファイル・フォルダが存在しないことを表す値。
		/// </summary>
		None,

		/// <summary>
		/// ファイルを表す値。
		/// </summary>
		File,

		/// <summary>
		/// フォルダを表す値。
		/// </summary>
		Folder,
	}
}
