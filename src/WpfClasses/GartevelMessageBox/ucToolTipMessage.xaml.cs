/*
 * A user control showing one message string, which becomes its DataContext so the XAML can bind to
 * it directly.
 */
using JallaTia.WpfClasses.DatabaseManager;
using System.Windows;
using System.Windows.Controls;

namespace JallaTia.WpfClasses.GartevelMessageBox
{
    /// <summary>
    /// Interaction logic for ucToolTipMessage.xaml
    /// </summary>
    public partial class ucToolTipMessage : UserControl
    {
        public ucToolTipMessage(string _message)
        {
            InitializeComponent();
            this.DataContext = _message;
        }
    }
}
