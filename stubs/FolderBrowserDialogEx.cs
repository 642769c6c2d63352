// Stand-in for FolderBrowserDialogEx, an extended folder picker that no registry here serves.
// It hands the browsing on to Windows Forms' FolderBrowserDialog; with ShowEditBox it shows a
// small form of its own whose edit box holds the path, so a path such as \\server\share can be typed.
using System;
using System.IO;
using System.Windows.Forms;

namespace JallaTia.WpfClasses.UserControls.fld_ucJob
{
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public bool ShowEditBox { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; }
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Description, ShowNewFolderButton = ShowNewFolderButton, RootFolder = RootFolder, SelectedPath = SelectedPath ?? "" })
            {
                if (!ShowEditBox)
                {
                    var picked = dialog.ShowDialog();
                    SelectedPath = dialog.SelectedPath;
                    return picked;
                }
                using (var form = new Form { Text = Description, Width = 500, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterScreen })
                {
                    var editBox = new TextBox { Text = dialog.SelectedPath, Left = 10, Top = 10, Width = 380 };
                    var browse = new Button { Text = "...", Left = 400, Top = 8, Width = 75 };
                    var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 320, Top = 45, Width = 75 };
                    var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 400, Top = 45, Width = 75 };
                    // The box shows the picked folder's name, or its full path with ShowFullPathInEditBox;
                    // an untouched name stands for the picked folder's full path.
                    browse.Click += (s, e) => { if (dialog.ShowDialog(form) == DialogResult.OK) editBox.Text = ShowFullPathInEditBox ? dialog.SelectedPath : Path.GetFileName(dialog.SelectedPath); };
                    form.Controls.AddRange(new Control[] { editBox, browse, ok, cancel });
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;
                    var result = form.ShowDialog();
                    if (result == DialogResult.OK)
                        SelectedPath = !ShowFullPathInEditBox && editBox.Text == Path.GetFileName(dialog.SelectedPath) ? dialog.SelectedPath : editBox.Text;
                    return result;
                }
            }
        }
    }
}
