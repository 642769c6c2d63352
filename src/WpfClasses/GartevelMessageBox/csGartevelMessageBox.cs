/*
 * Static front end for the application's own dialog window, shaped like MessageBox.Show. Each Show
 * overload resets the shared static rs to None, opens winGartevelMessageBox modally and returns rs
 * once it closes. Unless the window sets rs, the result stays None. ShowBaloon instead finds a
 * ShowMessage_ToolTip method by reflection on the object held in mainWindow and passes it the
 * text.
 */
using System;
using JallaTia.WpfClasses.Services;
using System.Reflection;

namespace JallaTia.WpfClasses.GartevelMessageBox
{
    public static class csGartevelMessageBox
    {
        public static System.Windows.MessageBoxResult rs;
        /// <summary>
        /// ShowBaloon looks up and calls ShowMessage_ToolTip on this object; it starts as null.
        /// </summary>
        public static System.Object mainWindow = null;

        /// <summary>
        /// Each Show starts from None, so a dialog closed without a button never returns the answer
        /// of an earlier one.
        /// </summary>
        public static System.Windows.MessageBoxResult Show(System.Windows.Controls.UserControl Option, bool UserAccess)
        {
            rs = System.Windows.MessageBoxResult.None;
            new winGartevelMessageBox(Option, UserAccess).ShowDialog();
            return rs;
        }

        public static System.Windows.MessageBoxResult Show(string messageBoxText, string caption = "", System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OK)
        {
            rs = System.Windows.MessageBoxResult.None;
            // Only this overload marshals the dialog onto the UI thread, so it is the one usable
            // from background code. Invoke blocks until the modal dialog closes, so rs is read
            // only after the answer is set.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                new winGartevelMessageBox(messageBoxText, caption, button).ShowDialog();
            });
            return rs;
        }

        public static System.Windows.MessageBoxResult ShowBaloon(string messageBoxText, string caption = "")
        {
            // The lookup is by public method name; if no such method exists, nothing is shown. rs
            // is not reset here, so the value returned is whatever the previous Show left.
            var method = mainWindow.GetType().GetMethod("ShowMessage_ToolTip");
            if (method != null)
                method.Invoke(mainWindow, new object[] { messageBoxText });

            return rs;
        }

        public static System.Windows.MessageBoxResult Show(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
        {
            rs = System.Windows.MessageBoxResult.None;
            winGartevelMessageBox ws = new winGartevelMessageBox(messageBoxText, caption, button, icon);
            ws.ShowDialog();
            return rs;
        }
    }
}
