/*
 * Stores shortcut key settings in an XML file named ShortcutKeyForView.skc in the application's
 * startup folder, and also converts absolute paths to relative ones. The static constructor loads
 * the file into one shared XmlDocument, or creates it with an empty view root element. GetKeyCode
 * and SetKeyCode build a slash-separated path such as view/Window1/key/Field, and getNode walks
 * that path one element per segment. SetValue saves at once unless BeginSave has been called, in
 * which case saving waits for EndSave.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Controls;
using Teldalia.Utility.IO;
using Teldalia.Utility.Icon;


namespace Teldalia.TrafficLane.Client.ViewSettings
{
	public class ShortcutKeyForView
	{
		/// <summary>
		/// The single in-memory document that every read, write and save in this class works on.
		/// </summary>
		private static XmlDocument _Xdoc = null;
		private static string _Path = "";
		/// <summary>
		/// While true, SetValue only changes _Xdoc and leaves writing the file to EndSave.
		/// </summary>
		private static bool _IsWriting = false;
		private static readonly char DirectorySeparatorChar;
		private static readonly string CurrentDirectoryString;
		private static readonly string ParentDirectoryString;
		private static readonly string RootDirectoryString;

		static ShortcutKeyForView()
		{
			DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;

			CurrentDirectoryString = "." + DirectorySeparatorChar;
			ParentDirectoryString = ".." + DirectorySeparatorChar;
			RootDirectoryString = DirectorySeparatorChar.ToString();
			
			_Xdoc = new XmlDocument();
			// Runs before any member is first used, so GetValue and SetValue always find a loaded
			// or newly created document.
			loadAndMake("ShortcutKeyForView.skc");
		}


		private static void loadAndMake(string filename)
		{
			string filePath = System.Windows.Forms.Application.StartupPath;
			filePath = Path.Combine(filePath, filename);
			// Kept as the full path so that Load, SetValue and EndSave all use the same file.
			_Path = filePath;
			if (File.Exists(filePath))
			{
				_Xdoc.Load(filePath);
			}
			else
			{
				// <?xml version="1.0" encoding="UTF-8"?>
				XmlDeclaration declaration = _Xdoc.CreateXmlDeclaration("1.0", "UTF-8", null);
				XmlElement view = _Xdoc.CreateElement("view");
				_Xdoc.AppendChild(declaration);
				_Xdoc.AppendChild(view);
				// Written straight away, so the file exists on the next load.
				_Xdoc.Save(filePath);
			}
		}

		public static void Load()
		{
			// _Path is already absolute, so Path.Combine returns it unchanged and the same file is
			// read again.
			loadAndMake(_Path);
		}

		/// <summary>
		/// 書込み(SetValue)の前処理を行います
		/// SetValueを処理するたび、即座にファイルが出力されないようにします
		/// </summary>
		public static void BeginSave()
		{
			ShortcutKeyForView._IsWriting = true;
		}

		/// <summary>
		/// BeginSaveで書込み状態にした後、ファイルへの保存を行います。
		/// </summary>
		public static void EndSave()
		{
			ShortcutKeyForView._IsWriting = false;
			// Because the flag is cleared here, later SetValue calls save immediately again.
			ShortcutKeyForView._Xdoc.Save(ShortcutKeyForView._Path);
		}

		public static string GetValue(string name)
		{
			XmlNode node = getNode(name, false);
			// A missing element gives an empty string rather than null.
			if (node == null) { return ""; }
			return node.InnerText;
		}

		public static void SetValue(string name, string value)
		{
			XmlNode node = getNode(name, true);
			// With ismake true, getNode creates missing elements, so null here only comes from an
			// empty first segment.
			if (node == null) { return; }
			node.InnerText = value;
			if (ShortcutKeyForView._IsWriting) { return; }
			ShortcutKeyForView._Xdoc.Save(ShortcutKeyForView._Path);
		}

		private static System.Xml.XmlNode getNode(string name, bool ismake)
		{
			int idx = 0;
			// For example, "view/Window1/key/Save" gives four segments, one for each level of
			// nesting.
			string[] names = name.Split('/');
			if (names.Length < 1) { return null; }
			if (names[0] == null || names[0] == "") { return null; }
			XmlNode nod = null;
			// The first segment is matched against the document's top-level nodes, ignoring case,
			// so "view" finds the root element.
			foreach (XmlNode n in ShortcutKeyForView._Xdoc.ChildNodes)
			{
				if (n.Name.ToLower() == names[0].ToLower())
				{
					nod = n;
					break;
				}
			}
			if (nod == null)
			{
				if (ismake == true)
				{
					XmlElement newelement = ShortcutKeyForView._Xdoc.CreateElement(names[0]);
					ShortcutKeyForView._Xdoc.AppendChild(newelement);
					nod = newelement;
				}
				else
				{
					return null;
				}
			}
			idx++;
			if (idx < names.Length)
			{
				// The remaining segments are resolved by the overload below, starting at the
				// second segment.
				nod = getNode(nod, names, idx, ismake);
			}
			return nod;
		}

		/// <summary>
		/// Matches names[idx] among the children of nod, creating the element if it is missing and
		/// ismake is true, then recurses until every segment is used.
		/// </summary>
		private static XmlNode getNode(XmlNode nod, string[] names, int idx, bool ismake)
		{
			XmlNode ret = null;
			foreach (XmlNode n in nod.ChildNodes)
			{
				if (n.Name.ToLower() == names[idx].ToLower())
				{
					ret = n;
					break;
				}
			}
			if (ret == null)
			{
				if (ismake == true)
				{
					XmlElement newelement = ShortcutKeyForView._Xdoc.CreateElement(names[idx]);
					nod.AppendChild(newelement);
					ret = newelement;
				}
				else
				{
					return null;
				}
			}
			idx++;
			if (idx < names.Length)
			{
				ret = getNode(ret, names, idx, ismake);
			}
			return ret;
		}

		public static string GetRelativePath(string basePath, string absolutePath)
		{
			//basePathがnullか空文字の時は、absolutePathを返す
			if (basePath == null || basePath.Length == 0)
			{
				return absolutePath;
			}
			//absolutePathがnullか空文字の時は、空文字を返す
			if (absolutePath == null || absolutePath.Length == 0)
			{
				return "";
			}

			//最後の'\'を取る
			basePath = basePath.TrimEnd(ShortcutKeyForView.DirectorySeparatorChar);

			//分解する
			string[] basePaths = basePath.Split(ShortcutKeyForView.DirectorySeparatorChar);
			string[] absolutePaths = absolutePath.Split(ShortcutKeyForView.DirectorySeparatorChar);

			//共通部分がどこまであるか調べる
			int sameCount = 0;
			// Counts the leading segments that are the same, ignoring case.
			for (int i = 0; i < basePaths.Length && i < absolutePaths.Length; i++)
			{
				if (String.Compare(basePaths[i], absolutePaths[i], StringComparison.OrdinalIgnoreCase) != 0)
					break;
				sameCount++;
			}
			// With no shared first segment, such as a different drive, no relative form exists.
			if (sameCount == 0)
			{
				//ドライブ名も違う時は、変換できないので、絶対パス
				return absolutePath;
			}

			//対象のディレクトリの数を調べる
			int parentCount = basePaths.Length - sameCount;

			//戻る必要のあるディレクトリの数だけ、対象ディレクトリを加える
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			for (int i = 0; i < parentCount; i++)
				str.Append(ShortcutKeyForView.ParentDirectoryString);
			//残りの対象のディレクトリを付加する
			str.Append(String.Join(ShortcutKeyForView.DirectorySeparatorChar.ToString(), absolutePaths, sameCount, absolutePaths.Length - sameCount));

			return str.ToString();
		}


		/// <summary>
		/// セクションと項目から、ショートカットのキーコードを返します
		/// 保存されていない場合は、""になります
		/// </summary>
		/// <param name="viewName">Window名</param>
		/// <param name="fieldName">ボタン名や、機能名</param>
		/// <returns>キー</returns>
		public static string GetKeyCode(string viewName, string fieldName)
		{
			// <?xml version="1.0" encoding="UTF-8"?>
			// <view>
			//    <Window1>
			//        <key>
			//            <Cap2_2AkariHaichiDelete>D</Cap2_2AkariHaichiDelete>
			//        </key>
			//    </Window1>
			// </view>
			return GetValue("view/" + viewName + "/key/" + fieldName);
		}

		/// <summary>
		/// セクションと項目から、ショートカットのキーコードを保存します
		/// </summary>
		/// <param name="viewName">Window名</param>
		/// <param name="fieldName">ボタン名や、機能名</param>
		/// <param name="key">保存するキー文字</param>
		public static void SetKeyCode(string viewName, string fieldName, string key)
		{
			// Missing view, key or field elements are created before the key is stored.
			SetValue("view/" + viewName + "/key/" + fieldName, key);
		}
	}
}
