// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (Windows API Code Pack, not served).
// Only what 004 Batch.SelectFolder and 001 DialogService call: a folder picker (or file picker) with a title,
// a start folder and a default name, shown for real as the Windows Forms FolderBrowserDialog / OpenFileDialog.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly string title;

        public CommonOpenFileDialog(string title)
        {
            this.title = title;
        }

        public bool IsFolderPicker { get; set; }

        public string InitialDirectory { get; set; }

        public string DefaultFileName { get; set; }

        public string FileName { get; private set; } = string.Empty;

        public CommonFileDialogResult ShowDialog()
        {
            // The default name is taken as a name inside the start folder, so both pickers open on it.
            string start = string.IsNullOrEmpty(this.InitialDirectory) ? string.Empty
                : string.IsNullOrEmpty(this.DefaultFileName) ? this.InitialDirectory : Path.Combine(this.InitialDirectory, this.DefaultFileName);

            if (this.IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { Description = this.title, ShowNewFolderButton = true })
                {
                    if (Directory.Exists(start))
                    {
                        dialog.SelectedPath = start;
                    }
                    else if (Directory.Exists(this.InitialDirectory))
                    {
                        dialog.SelectedPath = this.InitialDirectory;
                    }

                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    this.FileName = dialog.SelectedPath;
                }
            }
            else
            {
                using (var dialog = new OpenFileDialog { Title = this.title, InitialDirectory = this.InitialDirectory ?? string.Empty, FileName = this.DefaultFileName ?? string.Empty })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    this.FileName = dialog.FileName;
                }
            }
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
        }
    }
}
