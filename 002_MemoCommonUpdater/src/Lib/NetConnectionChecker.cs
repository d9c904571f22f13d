/*
 * Reports whether Windows considers the machine connected by calling InternetGetConnectedState
 * from wininet.dll.
 */
using System.Runtime.InteropServices;

namespace MemoCommonUpdater.Lib
{
    /// <summary>
    /// ネットワーク回線の接続状態を判定。
    /// </summary>
    class NetConnectionChecker
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

        /// <returns>回線の接続状態。接続中ならtrueを、それ以外ならfalseを返却。</returns>
        public bool IsConnectedToInternet()
        {
            int connectStatus;

            // Only the return value is used; the connection flags written to connectStatus are
            // ignored.
            if (InternetGetConnectedState(out connectStatus, 0))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
