/*
 * Records any exception passed in by appending it to the XML error log through
 * Controller.AddNewExceptionInformation, running on the WPF dispatcher thread. If recording fails,
 * that failure's message is shown in a message box, and nothing is rethrown to the caller.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace JallaTia.WpfClasses.Services
{
    public class ClassExceptions
    {
        public static bool flagShowException { get; set; }

        public static void exception(Exception ex, string ErrCode = "")
        {
            // In the XAML designer the method returns at once, so no log file is touched at design
            // time.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) { return; }
            Controller ObjController = new Controller();
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    string message = DateTime.Now + "   Exception type :" + ex.GetType() + Environment.NewLine +
                       DateTime.Now + "   Exception message: " + ex.Message + Environment.NewLine + DateTime.Now + "   Stack trace: " + ex.StackTrace + Environment.NewLine;
                    ObjController.AddNewExceptionInformation(ex);
                });
            }
            catch (Exception exep)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(exep.Message);
                });
            }
        }
    }
}
