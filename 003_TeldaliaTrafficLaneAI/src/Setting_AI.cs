/*
 * Keeps the application's AI settings in an XML file named Setting_AI.xml beside the executable,
 * loaded or created once by the static constructor into one shared document. Values are addressed
 * by slash-separated paths such as "ai/UseGPU", which getNode resolves level by level, matching
 * names case-insensitively and optionally creating missing elements. SetValue writes to disk after
 * each change unless a BeginSave/EndSave pair is open, in which case EndSave saves once. The typed
 * getters turn a missing or empty value into "0". GetRelativePath is a separate string helper that
 * uses no settings state.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using System.Runtime.Serialization.Json;
 
namespace Teldalia.TrafficLane.AI {
    public class Setting_AI {
        private static XmlDocument _Xdoc = null;
        private static string _Path = "";

        /// <summary>
        /// Runs before the first use of any static member, so every accessor sees a loaded document
        /// and a set _Path.
        /// </summary>
        static Setting_AI() {

            _Xdoc = new XmlDocument ();
            loadAndMake ("Setting_AI.xml");
        }

        /// <summary>
        /// If the file is missing, a new document holding only an XML declaration and an empty "ai"
        /// root is created and saved at once.
        /// </summary>
        private static void loadAndMake(string filename) {
            string path = Application.StartupPath;
            path = Path.Combine (path, filename);
            _Path = path;
            if (File.Exists (path)) {
                _Xdoc.Load (path);
            }
            else {
                XmlDeclaration decl = _Xdoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement setting = _Xdoc.CreateElement ("ai");
                _Xdoc.AppendChild (decl);
                _Xdoc.AppendChild (setting);
                _Xdoc.Save (path);
            }
        }

        public static void Load() {
            // _Path is already rooted, and Path.Combine returns a rooted second argument
            // unchanged, so this re-reads the same file.
            loadAndMake (_Path);
        }
        
        /// <summary>
        /// While true, SetValue only edits the in-memory document, which lets many settings be
        /// written with a single save.
        /// </summary>
        private static bool _IsWriting = false;

        public static void BeginSave() {

            _IsWriting = true;
        }

        public static void EndSave() {

            _IsWriting = false;
            _Xdoc.Save (_Path);
        }

        public static string GetValue(string name) {
            XmlNode nod = getNode (name, false);
            if (nod == null) {
                // A missing node and a node with empty text both give "", so callers cannot tell
                // them apart.
                return "";
            }
            return nod.InnerText;
        }

        public static void SetValue (string name, string value) {
            // With ismake true, every missing element along the path is created first, so the node
            // is found unless the name is empty.
            XmlNode nod = getNode (name, true);
            if (nod == null) {
                return;
            }
            nod.InnerText = value;
            if (_IsWriting) {
                return;
            }
            _Xdoc.Save (_Path);
        }

        /// <summary>
        /// Resolves only the first path segment here, against the document's own children; deeper
        /// segments go to the overload below. An empty first segment, such as in "" or "/x", gives
        /// null.
        /// </summary>
        private static XmlNode getNode(string name, bool ismake) {
            int idx = 0;
            string [] names = name.Split ('/');
            if (names.Length < 1) {
                return null;
            }
            if (names[0] == null || names[0] == "") {
                return null;
            }
            XmlNode cnod = null;
            foreach (XmlNode nod in _Xdoc.ChildNodes) {
                if (nod.Name.ToLower () == names[0].ToLower ()) {
                    cnod = nod;
                    break;
                }
            }
            if (cnod == null) {
                if (ismake) {
                    XmlElement elm = _Xdoc.CreateElement(names[0]);
                    _Xdoc.AppendChild (elm);
                    cnod = elm;
                }
                else {
                    return null;
                }
            }
            ++idx;
            if (idx < names.Length) {
                cnod = getNode (cnod, names, idx, ismake);
            }
            return cnod;
        }

        /// <summary>
        /// Recursive step: matches names[idx] among the children of nod by name, ignoring case, and
        /// takes the first match.
        /// </summary>
        private static XmlNode getNode(XmlNode nod, string [] names, int idx, bool ismake) {
            XmlNode cnod = null;
            foreach (XmlNode nd in nod.ChildNodes) {
                if (nd.Name.ToLower () == names[idx].ToLower ()) {
                    cnod = nd;
                    break;
                }
            }
            if (cnod == null) {
                if (ismake) {
                    // New elements are created by the shared document, since a node must belong to
                    // the document it is appended to.
                    XmlElement elm = _Xdoc.CreateElement(names[idx]);
                    nod.AppendChild (elm);
                    cnod = elm;
                }
                else {
                    return null;
                }
            }
            ++idx;
            if (idx < names.Length) {
                cnod = getNode (cnod, names, idx, ismake);
            }
            return cnod;
        }

        private static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
        private static readonly string CurrentDirectoryString = "." + DirectorySeparatorChar;
        private static readonly string ParentDirectoryString = ".." + DirectorySeparatorChar;
        private static readonly string RootDirectoryString = DirectorySeparatorChar.ToString();
        
        /// <summary>
        /// Builds a path to absolutePath relative to basePath by counting leading directory names
        /// they share, ignoring case. With '\' separators, basePath "C:\a\b\" and absolutePath
        /// "C:\a\c\d.txt" share "C:" and "a", so one "..\" is added and the result is "..\c\d.txt".
        /// </summary>
        public static string GetRelativePath(string basePath, string absolutePath) {
            if(basePath == null || 0 == basePath.Length) {
                return absolutePath;
            }
            if(absolutePath == null || 0 == absolutePath.Length) {
                return "";
            }
            // Trimming a trailing separator stops Split from leaving an empty last entry that
            // would add an extra "..".
            basePath = basePath.TrimEnd(DirectorySeparatorChar);
            
            string[] basePathDirs = basePath.Split(DirectorySeparatorChar);
            string[] absolutePathDirs = absolutePath.Split(DirectorySeparatorChar);
                
            int commonDirs = 0;
            for (int i = 0; i < basePathDirs.Length && i < absolutePathDirs.Length; ++i) {
                if (basePathDirs[i].Equals(absolutePathDirs[i], StringComparison.OrdinalIgnoreCase)) {
                    ++commonDirs;
                }
                else {
                    break;
                }
            }
            // With no shared first segment, such as different drives, no relative form exists and
            // the input comes back unchanged.
            if (commonDirs == 0) {
                return absolutePath;
            }
            int dirupCount = basePathDirs.Length - commonDirs;
            System.Text.StringBuilder sbpath = new System.Text.StringBuilder();
            for(int i = 0; i < dirupCount; ++i) {
                sbpath.Append(ParentDirectoryString);
            }
            // Joins the remaining segments of absolutePath; if it equals basePath the count is
            // zero and the result is "".
            sbpath.Append(string.Join(DirectorySeparatorChar.ToString(), absolutePathDirs, commonDirs, absolutePathDirs.Length - commonDirs));
            return sbpath.ToString();
        }
        
        public static string GetConsoleMode() {
            // The "ai" root matches the element created when the file was first made.
            string ret = GetValue ("ai/ConsoleMode");
            if (ret == "")
                ret = "0";
            return ret;
        }
        public static void SetConsoleMode (string value) {
            SetValue ("ai/ConsoleMode", value);
        }
        
        public static string GetProgress () {
            string ret = GetValue ("ai/Progress");
            if (ret == "") {
                ret = "0";
            }
            return ret;
        }
        public static void SetProgress (string value) {
            SetValue ("ai/Progress", value);
        }

        public static string GetUseGPU () {
            string ret = GetValue ("ai/UseGPU");
            if (ret == "") {
                ret = "0";
            }
            return ret;
        }
        public static void SetUseGPU (string value) {
            SetValue ("ai/UseGPU", value);
        }
    }
}
