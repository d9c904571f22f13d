/*
 * Helpers for the updater's file work: building folder paths, deleting, renaming and copying files
 * and whole folder trees, removing files that are not on a keep list, and reading or writing a
 * file as raw bytes. Most methods catch their own exceptions and report the result as a bool, or
 * through a message box when asked. CopyFile and CreateAndCopyFile first call ConfirmDirctory so
 * that the target folder exists. DeleteDirectory and CopyDirectory2 do not catch errors, so their
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MemoCommonUpdater.Lib {
  internal static class PathUtils {
    #region  パス文字列を整形します
    /// <summary>パス文字列を整形します</summary>
    /// <param name="path">パス文字列</param>
    /// <returns>整形されたパス文字列</returns>
    internal static string CompletePath(string path) {
      // A null or blank path gives an empty string, and any other path ends with exactly one added
      // backslash: "C:\temp" becomes "C:\temp\", and "C:\temp\" is returned unchanged.
      if (path == null) {
        return string.Empty;
      } else if (path.Trim().Length == 0) {
        return string.Empty;
      } else if (path.Substring(path.Length - 1, 1) == @"\") {
        return path;
      } else {
        return path + @"\";
      }
    }
    #endregion

    #region  指定したパスのフォルダを削除します
    /// <summary>指定したパスのフォルダを削除します</summary>
    /// <param name="path">削除するフォルダのパス</param>
    /// <param name="ignoreError">エラーを無視するかどうか</param>
    /// <remarks>重要：フォルダ内にファイルがあったら失敗します。</remarks>
    internal static void DeleteFolder(string path, bool ignoreError) {
      if (Directory.Exists(path)) {
        try {
          // The non-recursive Delete fails on a folder that is not empty, and that error shows as
          // a message unless ignoreError is set.
          Directory.Delete(path);
        } catch (Exception ex) {
          if (!ignoreError) MessageBox.Show(ex.ToString());
        }
      }
    }

    /// <summary>指定したフォルダ内のファイルをすべて削除し、ディレクトリ自身とサブディレクトリも削除する静的メソッドです。</summary>
    /// <param name="targetDirectoryPath">削除したいディレクトリの完全パスまたは相対パス。</param>
    internal static void DeleteDirectory(string targetDirectoryPath) {
      if (Directory.Exists(targetDirectoryPath) == false) return;
      foreach (string s in Directory.GetFiles(targetDirectoryPath)) {
        // Attributes are reset to Normal so that read-only files can also be deleted.
        File.SetAttributes(s, FileAttributes.Normal);
        File.Delete(s);
      }
      foreach (string d in Directory.GetDirectories(targetDirectoryPath)) {
        DeleteDirectory(d);
      }
      // By this point every file and subfolder has been removed depth-first, so the non-recursive
      // delete succeeds.
      Directory.Delete(targetDirectoryPath, false);
    }
    #endregion

    #region  ファイル削除
    /// <summary>ファイルを削除する</summary>
    internal static bool DeleteFile(string path, bool ignoreError) {
      return DeleteFile(path, ignoreError, false);
    }
    internal static bool DeleteFile(string path, bool ignoreError, bool showMessage) {
      // A file that does not exist counts as deleted and returns true.
      if (!System.IO.File.Exists(path)) {
        return true;
      } else {
        try {
          System.IO.File.Delete(path);
          return true;
        } catch (Exception ex) {
          // With ignoreError set, a failed delete still returns true. Otherwise it returns false
          // and shows the exception only when showMessage is set.
          if (!ignoreError) {
            if (showMessage) {
              System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
            return false;
          } else {
            return true;
          }
        }
      }
    }
    /// <summary>指定フォルダ内のワイルドカードにマッチする物を削除する</summary>
    internal static void DeleteFile(string path, string searchPattern, bool ignoreError) {
      foreach (System.String fileToRemove in Directory.GetFiles(path, searchPattern)) {
        try {
          // Each matching file goes through the two-argument overload, which never shows a message
          // itself.
          DeleteFile(fileToRemove, ignoreError);
        } catch (Exception ex) {
          if (!ignoreError) System.Windows.Forms.MessageBox.Show(ex.ToString());
        }
      }
    }
    #endregion

    #region  ファイル名変更
    /// <summary>ファイル名を変更する</summary>
    /// <param name="path">変更するファイルのパス</param>
    /// <param name="newFileName">新しいファイル名</param>
    internal static bool RenameFile(string path, string newFileName) {
      return RenameFile(path, newFileName, false);
    }
    internal static bool RenameFile(string path, string newFileName, bool showErrorMessage) {
      // The new name is joined to the source file's own folder, so the file stays where it is:
      // "C:\a\b.txt" with "c.txt" moves to "C:\a\c.txt". A relative path is resolved against the
      // current directory.
      string FullPath = System.IO.Path.GetFullPath(path);
      string Dir = System.IO.Path.GetDirectoryName(FullPath);
      try {
        System.IO.File.Move(FullPath, CompletePath(Dir) + newFileName);
        return true;
      } catch (Exception ex) {
        if (showErrorMessage) {
          System.Windows.Forms.MessageBox.Show(ex.ToString());
        }
        return false;
      }
    }
    #endregion

    #region  ファイルコピー
    internal static bool CopyFile(string source, string destination) {
      return CopyFile(source, destination, false);
    }
    /// <summary>ファイルをコピーする</summary>
    /// <param name="destination">コピー先ファイル名</param>
    /// <param name="confirmOverwrite">上書き時に確認するかどうか</param>
    internal static bool CopyFile(string source, string destination, bool confirmOverwrite) {
      try {
        if (File.Exists(destination)) {
          // A No answer cancels the copy. With confirmOverwrite false, an existing file is
          // overwritten silently.
          if (confirmOverwrite && MessageBox.Show("同じ名前のファイルが既にあります。上書きしますか？", "上書き確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
            return false;
          }
        }
        // The destination's own folder is created.
        ConfirmDirctory(Path.GetDirectoryName(destination));
        File.Copy(source, destination, true);
        return true;
      } catch {
        return false;
      }
    }

    /// <summary>指定したディレクトリの存在を確認して必要に応じて作成する</summary>
    internal static bool ConfirmDirctory(this string path) {
      // Extension method: it resolves the path to a full path, creates the folder when it is
      // missing, and returns false on any error.
      try {
        var FullPath = Path.GetFullPath(path);
        if (!Directory.Exists(FullPath)) Directory.CreateDirectory(FullPath);
        return true;
      } catch {
        return false;
      }
    }
    #endregion

    #region  ファイル操作
    /// <summary>有効なファイルリスト以外、フォルダ内から取り除く</summary>
    internal static void CleanFolder(string path, List<string> validFileList, bool ignoreError) {
      // Only files directly in the folder are checked, and subfolders are left untouched.
      var FileList = Directory.GetFiles(path);
      var RemoveList = new List<string>();
      foreach (var file in FileList) {
        var fileName = Path.GetFileName(file);
        // Names are matched exactly and are case-sensitive. A null list matches nothing, so every
        // file is deleted.
        if (!isInFileList(validFileList, fileName)) {
          RemoveList.Add(file);
        }
      }
      foreach (var rfile in RemoveList) {
        // Deletion errors are ignored for each file, so one locked file does not stop the rest.
        DeleteFile(rfile, true);
      }
    }

    /// <summary>ファイルが有効リストにあるかどうか</summary>
    private static bool isInFileList(List<string> fileList, string fileName) {
      if (fileList == null) return false;
      foreach (var fName in fileList) {
        if (fName == fileName) return true;
      }
      return false;
    }
    /// <summary>ファイルが有効リストにあるかどうか</summary>
    private static bool isInFileList(String[] filePathList, string fileName) {
      if (filePathList == null) return false;
      foreach (var fName in filePathList) {
        // Only the file-name part of each list entry is compared, so entries may be full paths.
        if (Path.GetFileName(fName) == fileName) return true;
      }
      return false;
    }
    #endregion

    #region  ディレクトリをコピーする
    internal static void CopyDirectory(string sourceDirName, string destDirName) {
      if (!Directory.Exists(destDirName)) {
        Directory.CreateDirectory(destDirName);
        // Attributes are copied only when the folder is newly created, so an existing destination
        // keeps its own attributes.
        File.SetAttributes(destDirName, File.GetAttributes(sourceDirName));
      }
      // A separator is appended so that file and folder names can be joined by simple
      // concatenation.
      if (destDirName[destDirName.Length - 1] != Path.DirectorySeparatorChar) destDirName = destDirName + Path.DirectorySeparatorChar;
      string[] files = Directory.GetFiles(sourceDirName);
      foreach (var file in files) {
        // Files are copied without confirmation, and a false result from CopyFile does not stop
        // the walk.
        CopyFile(file, destDirName + Path.GetFileName(file), false);
      }
      string[] dirs = Directory.GetDirectories(sourceDirName);
      foreach (string dir in dirs) {
        CopyDirectory(dir, destDirName + Path.GetFileName(dir));
      }
    }

    internal static void CopyDirectory2(string sourcePath, string destinationPath) {
      DirectoryInfo sourceDir = new DirectoryInfo(sourcePath);
      DirectoryInfo destinationDir = new DirectoryInfo(destinationPath);

      //destinationPathが存在しない場合
      if (destinationDir.Exists == false) {
        //destinationPathを作成する
        destinationDir.Create();
        destinationDir.Attributes = sourceDir.Attributes;
      }

      //sourcePath内のファイルをコピーする
      foreach (FileInfo fileInfo in sourceDir.GetFiles()) {
        // Unlike CopyDirectory, this version joins paths with a backslash, overwrites existing
        // files, and lets any copy error propagate.
        fileInfo.CopyTo(destinationDir.FullName + @"\" + fileInfo.Name, true);
      }

      //sourcePath内のディレクトリに対して自身を再帰処理する
      foreach (DirectoryInfo directoryInfo in sourceDir.GetDirectories()) {
        CopyDirectory2(directoryInfo.FullName, destinationDir.FullName + @"\" + directoryInfo.Name);
      }
    }
    #endregion

    #region  ファイル読み書き3WayMerge用
    internal static byte[] GetByteArrayFromFile(string filePath) {
      try {
        if (File.Exists(filePath)) {
          byte[] Buffer = null;
          using (System.IO.FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
            // The buffer is sized to the whole file length, so the file is read in a single call.
            Buffer = new byte[fs.Length];
            fs.Read(Buffer, 0, Buffer.Length);
            fs.Close();
          }
          return Buffer;
        } else {
          // Null is returned both for a missing file and for any read error.
          return null;
        }
      } catch {
        return null;
      }
    }

    internal static bool CreateAndCopyFile(string filePath, byte[] contents) {
      try {
        // 出力先のディレクトリがなければ作る
        PathUtils.ConfirmDirctory(Path.GetDirectoryName(filePath));
        // 出力先のファイルがあったら削除
        PathUtils.DeleteFile(filePath, true);
        // ファイルを保存する
        using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
          // The folder is created and any old file removed first, so FileMode.Create writes into a
          // fresh file. Null contents throws here and ends up as false.
          fs.Write(contents, 0, contents.Length);
          fs.Close();
        }
        return true;
      } catch {
        return false;
      }
    }
    #endregion
  }
}
