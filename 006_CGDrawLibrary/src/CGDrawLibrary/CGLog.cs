/*
 * Debug message helpers. The MouseEventArgs and KeyEventArgs overloads format the event's
 * position, button and wheel delta, or its key code and modifier states, into a two-line message.
 * They then pass that message to the string overload.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace CGDrawLibrary {
    public class CGLog {
        /// <summary>
        /// Debug.WriteLineの代わりのメソッド。デバッグ用
        /// </summary>
        /// <param name="msg"></param>
        public static void Write(string msg) {
        }
        /// <summary>
        /// MouseEventArgsを指定してメッセージを出す。デバッグ用。
        /// </summary>
        /// <param name="e"></param>
        public static void Write(string msg, MouseEventArgs e) {
            // The \r\n puts the event fields on their own line after the caller's text.
            CGLog.Write(string.Format("{0}:\r\nPoint=({1},{2}), Button={3}, Delta={4}", 
                                       msg, e.X, e.Y, e.Button, e.Delta));
        }
        /// <summary>
        /// KeyEventArgsを指定してメッセージを出す。デバッグ用。
        /// </summary>
        /// <param name="e"></param>
        public static void Write(string msg, KeyEventArgs e) {
            CGLog.Write(string.Format("{0}:\r\nKeyCode={1}, Alt={2}, Control={3}, Shift={4}",
                                       msg, e.KeyCode, e.Alt, e.Control, e.Shift));
        }
    }
}
