using System.IO;
using System.Xml.Serialization;

namespace Teldalia.Utility.IO.Serializers
{
	/// <summary>
	/// オブジェクトのシリアル化・デシリアライズを行うstaticクラス。
	/// </summary>
	public static class TextSerializer
	{
		/// <summary>
		/// XML表記からオブジェクトをデシリアライズします。
		/// </summary>
		/// <typeparam name="T">シリアライズ・デシリアライズする型。</typeparam>
		/// <param name="serialized">シリアル化されたXMLの文字列。</param>
		/// <returns>XMLをシリアル化した結果得られたオブジェクト。</returns>
		public static T FromXml<T>(string serialized)
		{
			// Empty or whitespace text gives default(T), which matches ToXml returning an empty
			// string for a default value.
			if (string.IsNullOrWhiteSpace(serialized)) {
				return default(T);
			}
			var serializer = new XmlSerializer(typeof(T));
			using (var reader = new StringReader(serialized)) {
				return (T)serializer.Deserialize(reader);
			}
		}

		/// <summary>
		/// オブジェクトをXML表記にシリアル化します。
		/// </summary>
		/// <typeparam name="T">シリアライズする型。</typeparam>
		/// <param name="target">XMLに変換するオブジェクト。</param>
		/// <param name="ignoresDefault">default() に等しいときは無視するかどうかを決める値。無視する場合は true 。</param>
		/// <returns>シリアル化する結果のXML文字列。</returns>
		public static string ToXml<T>(T target, bool ignoresDefault = true)
		{
			if (ignoresDefault) {
				// For value types this also skips real values such as 0 or false; FromXml turns
				// the empty result back into that same default.
				if (object.Equals(target, default(T))) {
					return string.Empty;
				}
			}

			var serializer = new XmlSerializer(typeof(T));
			using (var writer = new StringWriter()) {
				// StringWriter reports UTF-16, so the XML declaration says encoding="utf-16"
				// whatever encoding the text is later stored in.
				serializer.Serialize(writer, target);
				return writer.ToString();
			}
		}

		/// <summary>
		/// XML形式のオブジェクトを、コマンド引数に渡せる文字列に変換します。
		/// </summary>
		/// <param name="serialized"><see cref="ToXml{T}"/> を使用してシリアル化したオブジェクト。</param>
		/// <returns>コマンド引数に利用できるようにクォートで囲んだ文字列。</returns>
		public static string XmlToArgument(string serialized)
			=> $@"""{serialized.Replace('"', '\'')}""";
	}
}
