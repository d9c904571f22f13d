/*
 * Saves and loads objects with BinaryFormatter, to a stream or a file path. The path overload of
 * Load returns default(T) when the file is absent, so a missing file reads as null, or zero for
 * value types, instead of throwing. Save creates missing parent folders and overwrites any
 * existing file.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Teldalia.Utility.IO.Serializers
{
	/// <summary>
	/// バイナリ動的シリアル化を行う静的クラス。
	/// </summary>
	public static class BinarySerializer
	{
		/// <summary>
		/// 指定したストリームからオブジェクトの構造をデシリアライズして取得します。
		/// </summary>
		/// <typeparam name="T">デシリアライズするオブジェクトの型。</typeparam>
		/// <param name="stream">デシリアライズに使用するストリーム。</param>
		/// <returns>デシリアライズしたオブジェクト。</returns>
		public static T Load<T>(Stream stream)
			=> (T)new BinaryFormatter().Deserialize(stream);

		/// <summary>
		/// 指定したパスからオブジェクトの構造をデシリアライズして取得します。
		/// </summary>
		/// <typeparam name="T">デシリアライズするオブジェクトの型。</typeparam>
		/// <param name="path">デシリアライズするオブジェクトを格納するファイルのパス。</param>
		/// <returns>デシリアライズしたオブジェクト。</returns>
		public static T Load<T>(string path)
		{
			// Only absence is handled; a file that exists but holds another type still throws at
			// the cast.
			if (!File.Exists(path)) {
				return default(T);
			}
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
				return Load<T>(fileStream);
			}
		}

		/// <summary>
		/// 指定したオブジェクトをシリアライズしてパスに保存します。
		/// </summary>
		/// <param name="target">シリアライズするオブジェクト。</param>
		/// <param name="path">シリアライズしたオブジェクトの書き込みに使用するファイルのパス。</param>
		public static void Save(object target, string path)
		{
			var dirPath = Path.GetDirectoryName(path);
			// A bare file name gives an empty directory, so nothing is created and the file lands
			// in the current directory.
			if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath)) { Directory.CreateDirectory(dirPath); }

			// FileMode.Create truncates an existing file before writing.
			using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
				new BinaryFormatter().Serialize(fileStream, target);
			}
		}
	}
}
