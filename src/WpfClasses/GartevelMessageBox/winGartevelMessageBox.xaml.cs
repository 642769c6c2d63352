/*
 * A custom WPF dialog that stands in for the standard message box. Each constructor calls
 * InitializeComponent first and then fills in the message, caption, icon and visible buttons.
 * SwichIcon maps a MessageBoxImage to a system icon, and SwichBtn shows the buttons for a
 * MessageBoxButton and focuses the usual default while FlagDefault is true. One constructor
 * instead hosts a UserControl's content, with fixed Persian texts about settings that block an
 * action. A button click writes its MessageBoxResult into the static csGartevelMessageBox.rs and
 * closes the window, and the hover handlers swap each button's pair of images.
 */
using JallaTia.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JallaTia.WpfClasses.GartevelMessageBox
{
    /// <summary>
    /// Interaction logic for winGartevelMessageBox.xaml
    /// </summary>
    public partial class winGartevelMessageBox : Window
    {
        /// <summary>
        /// Gates the focus that SwichBtn sets. The only write to false comes after SwichBtn has
        /// already run, so every call of SwichBtn shown here sees true.
        /// </summary>
        bool FlagDefault = true;

        /// <summary>
        /// Builds the settings notice. The option's content goes into the container, b decides
        /// whether it can be edited, and the message text comes from the option's Tag.
        /// </summary>
        public winGartevelMessageBox(UserControl Option, bool b)
        {

            // Must run first, because OptionContainerControl, the buttons and the text blocks are
            // only created by InitializeComponent.
            InitializeComponent();
            OptionContainerControl.Content = Option.Content;
            // When b is false the container, and with it the moved content of any kind, is
            // disabled, so the user can view the settings but not change them.
            if (!b)
            {
                OptionContainerControl.IsEnabled = false;
            }
            char[] dot = { '_' };
            // Tag must be non-null, or ToString throws NullReferenceException, and it must hold at
            // least one underscore. s[1] is the text between the first and second underscore, so
            // "A_Text_B" and "A_Text" both show "Text", while a tag with no underscore throws
            // IndexOutOfRangeException at s[1].
            string[] s = Option.Tag.ToString().Split(dot);

            txtOptionMessage.Text = s[1];
            // Only btnOk is made visible here; the other buttons keep whatever visibility they
            // already had.
            btnOk.Visibility = Visibility.Visible;
            btnOk.Focus();
            Expander1.Visibility = Visibility.Visible;
            Expander1.Header = "با کلیک بر روی این بخش می توانید تنظیمات مربوطه را مشاهده و در صورت داشتن دسترسی، تغییر دهید";
            txtMessage.Text = "به دلیل تنظیمات انجام شده در بخش تنظیمات نرم افزار، شما مجاز به انجام این کار نیستید ";
            txtHeaderText.Text = "تنظیمات سیستم بسته است";
            // Clears the icon, so this notice shows no image.
            imgUser.Source = null;
        }

        private void Expander1_Expanded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Plain message with btnOk made visible and focused; the header keeps whatever caption it
        /// already had.
        /// </summary>
        public winGartevelMessageBox(string MessageText)
        {
            InitializeComponent();
            btnOk.Focus();
            btnOk.Visibility = Visibility.Visible;

            this.txtMessage.Text = MessageText;
            imgUser.Source = null;
        }

        public winGartevelMessageBox(string MessageText, string Caption)
        {
            InitializeComponent();
            btnOk.Focus();
            btnOk.Visibility = Visibility.Visible;
            this.txtMessage.Text = MessageText;
            this.txtHeaderText.Text = Caption;
            imgUser.Source = null;
        }

        /// <summary>
        /// No icon is set; SwichBtn chooses which buttons are visible and focuses the default one.
        /// </summary>
        public winGartevelMessageBox(string MessageText, string Caption, MessageBoxButton btn)
        {
            InitializeComponent();
            this.txtMessage.Text = MessageText;
            this.txtHeaderText.Text = Caption;
            imgUser.Source = null;
            SwichBtn(btn);
        }

        /// <summary>
        /// Same as the three-argument form, except that SwichIcon sets the image instead of
        /// clearing it.
        /// </summary>
        public winGartevelMessageBox(string MessageText, string Caption, MessageBoxButton btn, MessageBoxImage icon)
        {
            InitializeComponent();
            this.txtMessage.Text = MessageText;
            this.txtHeaderText.Text = Caption;
            SwichIcon(icon);
            SwichBtn(btn);
        }

        public winGartevelMessageBox(string MessageText, string Caption, MessageBoxButton btn, MessageBoxImage icon, MessageBoxResult Def)
        {
            InitializeComponent();
            this.txtMessage.Text = MessageText;
            this.txtHeaderText.Text = Caption;
            SwichIcon(icon);
            SwichBtn(btn);

            // This is cleared after SwichBtn has run, so SwichBtn has already focused its default
            // button; the switch below then moves focus to the button that Def names.
            FlagDefault = false;
            switch (Def)
            {
                case MessageBoxResult.Cancel:
                    btnCancel.Focus();
                    break;
                case MessageBoxResult.No:
                    btnNo.Focus();
                    break;
                case MessageBoxResult.OK:
                    btnOk.Focus();
                    break;
                case MessageBoxResult.Yes:
                    btnYes.Focus();
                    break;
                // None keeps the focus that SwichBtn already set.
                case MessageBoxResult.None:
                    break;
                default:
                    {
                        // Reached only for a value outside the cases above, such as an integer
                        // cast to MessageBoxResult; it repeats SwichBtn's choice of OK or Yes.
                        if (btn == MessageBoxButton.OK)
                            btnOk.Focus();
                        else if (btn == MessageBoxButton.OKCancel)
                            btnOk.Focus();
                        else if (btn == MessageBoxButton.YesNo)
                            btnYes.Focus();
                        else if (btn == MessageBoxButton.YesNoCancel)
                            btnYes.Focus();
                    }
                    break;
            }

        }

        /// <summary>
        /// Turns a Win32 system icon handle into a WPF BitmapSource, and Int32Rect.Empty takes the
        /// whole icon. MessageBoxImage aliases share values, so Hand and Stop land on Error,
        /// Warning lands on Exclamation and Information lands on Asterisk.
        /// </summary>
        private void SwichIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.None:
                    imgUser.Source = null;
                    break;
                case MessageBoxImage.Error:
                    imgUser.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Error.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                case MessageBoxImage.Question:
                    imgUser.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Question.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                case MessageBoxImage.Exclamation:
                    imgUser.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Exclamation.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                case MessageBoxImage.Asterisk:
                    imgUser.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Asterisk.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                // Any other value leaves imgUser.Source unchanged.
                default:
                    break;
            }


        }

        /// <summary>
        /// Only makes buttons visible and never hides one. While FlagDefault is true, OK and
        /// OKCancel focus btnOk, and YesNo and YesNoCancel focus btnYes.
        /// </summary>
        private void SwichBtn(MessageBoxButton btn)
        {
            switch (btn)
            {
                case MessageBoxButton.OK:
                    if (FlagDefault)
                        btnOk.Focus();
                    btnOk.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    if (FlagDefault)
                        btnOk.Focus();
                    btnOk.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    if (FlagDefault)
                        btnYes.Focus();
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    if (FlagDefault)
                        btnYes.Focus();
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    break;
                // Any other value makes no button visible and focuses none.
                default:
                    break;
            }
        }

        /// <summary>
        /// Lets the user drag the window by pressing the left button. DragMove works only while the
        /// left button is down, which holds inside this handler.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored in a static on csGartevelMessageBox, and the caller reads it
            // after Close. Every dialog writes the same field.
            csGartevelMessageBox.rs = MessageBoxResult.OK;
            this.Close();
        }

        /// <summary>
        /// Closing the window any way other than these four buttons writes nothing, so rs keeps its
        /// earlier value.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.rs = MessageBoxResult.Cancel;
            this.Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.rs = MessageBoxResult.Yes;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.rs = MessageBoxResult.No;
            this.Close();
        }

        /// <summary>
        /// Hovering swaps the button's before and after images. Hidden, unlike Collapsed, keeps the
        /// space of the hidden image, so the layout doesn't shift; the leave handler restores the
        /// pair.
        /// </summary>
        private void btnOk_MouseEnter(object sender, MouseEventArgs e)
        {
            imgBeforeConfirm.Visibility = Visibility.Hidden;
            imgAfterConfirm.Visibility = Visibility.Visible;
        }

        private void btnOk_MouseLeave(object sender, MouseEventArgs e)
        {
            imgBeforeConfirm.Visibility = Visibility.Visible;
            imgAfterConfirm.Visibility = Visibility.Hidden;
        }

        private void btnCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            imgEnserafBefor.Visibility = Visibility.Hidden;
            imgEnserafAfter.Visibility = Visibility.Visible;
        }

        private void btnCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            imgEnserafBefor.Visibility = Visibility.Visible;
            imgEnserafAfter.Visibility = Visibility.Hidden;
        }

        private void btnYes_MouseEnter(object sender, MouseEventArgs e)
        {
            imgYesBefor.Visibility = Visibility.Hidden;
            imgYesAfter.Visibility = Visibility.Visible;
        }

        private void btnYes_MouseLeave(object sender, MouseEventArgs e)
        {
            imgYesBefor.Visibility = Visibility.Visible;
            imgYesAfter.Visibility = Visibility.Hidden;
        }

        private void btnNo_MouseEnter(object sender, MouseEventArgs e)
        {
            imgNoBefor.Visibility = Visibility.Hidden;
            imgNoAfter.Visibility = Visibility.Visible;
        }

        private void btnNo_MouseLeave(object sender, MouseEventArgs e)
        {
            imgNoBefor.Visibility = Visibility.Visible;
            imgNoAfter.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Copies the message body, not the caption, to the clipboard.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(this.txtMessage.Text);
        }
    }
}
