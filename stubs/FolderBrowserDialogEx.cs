// Stand-in for FolderBrowserDialogEx, an extended folder picker that no registry here serves.
// It hands on to Windows Forms' FolderBrowserDialog, which has no edit box of its own.
using System;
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
                var result = dialog.ShowDialog();
                SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
