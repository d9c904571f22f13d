/*
 * Reads a whole file into a byte array, writes a byte array out as a file, appends one array to
 * another and copies one array into another at an offset. The two file methods catch every
 * exception and report it as null or false. The array methods do not catch, so a null or
 * out-of-range argument throws to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
using System.Security;

namespace MemoCommonUpdater.Lib
{
    internal static class FileManageUtils
    {
        /// <summary>
        /// // ファイルパスからバイト配列を取得する
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        internal static byte[] GetByteArrayFromFile(string FilePath)
        {
            // Null is returned both when the file does not exist and when opening or reading it
            // fails, so callers cannot tell these cases apart.
            try
            {
                if (File.Exists(FilePath))
                {
                    byte[] result = null;

                    using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                    {
                        // The buffer is sized to the whole file, so the file is read in one piece.
                        result = new byte[fs.Length];
                        fs.Read(result, 0, result.Length);
                        fs.Close();
                    }
                    return result;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// バイト配列からファイルを構築する
        /// </summary>
        /// <param name="FileByteArray"></param>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        internal static bool BuildFileByArray(byte[] FileByteArray, string FilePath)
        {
            try
            {

                // FileMode.Create creates the file or truncates an existing one, so any previous
                // content is replaced entirely; any exception gives false.
                using (FileStream fsBuff = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                {
                    fsBuff.Write(FileByteArray, 0, FileByteArray.Length);
                    fsBuff.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// バイト配列の最後にバイト配列を追加する
        /// </summary>
        /// <param name="FileByteArray"></param>
        /// <param name="AddData"></param>
        /// <returns></returns>
        internal static byte[] AddByteData(byte[] FileByteArray, byte[] AddData)
        {

            // The capacity is preset to the combined length; for example, 3 bytes plus 2 bytes
            // gives a 5-byte array with AddData after the original bytes.
            var tmpSrc = new List<byte>(FileByteArray.Length + AddData.Length);
            tmpSrc.AddRange(FileByteArray);
            tmpSrc.AddRange(AddData);

            return tmpSrc.ToArray();
        }

        /// <summary>
        /// バイト配列を指定位置に配置する
        /// </summary>
        /// <param name="SourceByteArray"></param>
        /// <param name="AddData"></param>
        /// <param name="StartByte"></param>
        /// <returns></returns>
        internal static void CopyByteArray(ref byte[] SourceByteArray, byte[] AddData, int StartByte)
        {

            // 指定バイト数から追加パックの配置可能バイト数を計算する
            int AddByteCount = AddData.Length;

            // The copy is clipped to the space left after StartByte: with a 10-byte source,
            // StartByte 8 and 5 bytes to add, only the first 2 are copied. StartByte past the end
            // makes the count negative, and Array.Copy throws.
            if ((SourceByteArray.Length - StartByte) < AddByteCount)
            {
                AddByteCount = SourceByteArray.Length - StartByte;
            }

            // 配置する
            Array.Copy(AddData, 0, SourceByteArray, StartByte, AddByteCount);
        }

    }
}
