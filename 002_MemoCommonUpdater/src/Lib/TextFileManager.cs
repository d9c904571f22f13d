/*
 * Loads a text file into a list of lines using the system default encoding and lets callers read,
 * insert and append lines in memory. The changes reach the disk only when WriteFile is called on
 * an instance opened in ReadWrite mode. FileState reports -1 when the file is missing or the read
 * fails, and 9 when the load succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MemoCommonUpdater.Lib {
  class TextFileManager {
    public enum FileOpenModeEnum {
      ReadOnly,
      ReadWrite
    }

    string _fileName = "";
    /// <summary>
    /// Holds the working copy of the file's lines, and every edit goes here until WriteFile is
    /// called.
    /// </summary>
    List<string> _fileRows = new List<string>();
    FileOpenModeEnum _fileMode;
    int _fileState;

    public TextFileManager(String fileName, FileOpenModeEnum mode) {
      _fileMode = mode;
      _fileName = fileName;
      if (System.IO.File.Exists(fileName)) {
        readFile();
      } else {
        // A missing file leaves the list empty, so lines can still be added and WriteFile would
        // create the file.
        _fileState = -1;
      }
    }

    ~TextFileManager() {
      _fileRows = null;
    }

    #region 添付ファイル処理

    private bool readFile() {
      StreamReader sr;
      try {
        _fileState = 0;
        // テキストファイルを開く
        _fileRows = null;
        _fileRows = new List<string>();
        sr = new System.IO.StreamReader(_fileName, System.Text.Encoding.Default);
        // The loop reads line by line until Peek reports the end of the stream. If the read fails,
        // state is set to -1 and the list keeps the lines read so far.
        while (sr.Peek() >= 0) {
          String SRLine = sr.ReadLine();
          _fileRows.Add(SRLine);
        }
        sr.Close();
        sr = null;
      } catch {
        _fileState = -1;
        return false;
      }
      _fileState = 9;
      return true;
    }

    private bool writeFile() {
      // テキストファイルを開く
      try {
        // The file is replaced rather than appended to, and every row, including the last, ends
        // with a newline.
        StreamWriter sw = new System.IO.StreamWriter(_fileName, false, System.Text.Encoding.Default);
        foreach (String line in _fileRows) {
          sw.WriteLine(line);
        }
        sw.Close();
        sw = null;
      } catch (Exception ex) {
        MessageBox.Show(ex.ToString());
        return false;
      }
      return true;
    }

    public string GetFileLine(int index) {
      string RetVal = "";
      try {
        // An out-of-range index gives "", which cannot be told apart from an empty line.
        RetVal = _fileRows[index];
      } catch {
        RetVal = "";
      }
      return RetVal;
    }

    /// <summary>行を挿入します</summary>
    public bool InsertFileLine(string textLine, int index) {
      try {
        // Valid positions run from 0 through the current line count, and any other index returns
        // false.
        _fileRows.Insert(index, textLine);
      } catch {
        return false;
      }
      return true;
    }

    /// <summary>行を末尾に追加します</summary>
    public bool AddFileLine(string textLine) {
      try {
        _fileRows.Add(textLine);
      } catch {
        return false;
      }
      return true;
    }

    public string GetAllText(bool editingFile) {
      string fileAll = "";
      // True joins the edited lines in memory, each followed by a newline. False rereads the file
      // from disk, ignores unsaved edits, and returns "" on error.
      if (editingFile == true) {
        StringBuilder sb = new StringBuilder("");
        foreach (string s in _fileRows) {
          sb.Append(s);
          // 改行を追加する
          sb.Append(Environment.NewLine);
        }
        fileAll = sb.ToString();
        sb = null;
      } else {
        try {
          string contents;
          // テキストファイルを開く
          StreamReader sr = new System.IO.StreamReader(_fileName, System.Text.Encoding.Default);
          contents = sr.ReadToEnd();
          sr.Close();
          fileAll = contents;
        } catch {
          fileAll = "";
        }
      }
      return fileAll;
    }

    public bool WriteFile() {
      // In ReadOnly mode nothing is written and false is returned.
      if (_fileMode == FileOpenModeEnum.ReadOnly) return false;
      try {
        // writeFile shows its own error and returns false when the write fails.
        return writeFile();
      } catch (Exception ex) {
        MessageBox.Show(ex.ToString());
        return false;
      }
    }
    #endregion
    #region プロパティ

    /// <summary>状態 -1：エラー、０：読込中、９：OK</summary>
    public int FileState {
      get {
        return _fileState;
      }
    }
    #endregion
  }
}
