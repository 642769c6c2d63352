/*
 * Provides 12-hour time entry through hour, minute and AM/PM text boxes, with a txbPoint box whose
 * text sits between hour and minute, and up and down buttons. Focus handlers record the selected
 * part in Select. The buttons use it to step minutes, flip AM/PM or step hours, using DateTime
 * arithmetic on the joined text. PreviewTextInput handlers limit typed digits to valid hour and
 * minute values, and the command handlers disable their bound commands. Callers read and write the
 * value through GetTime, SetTime and ClearTime.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JallaTia.WpfClasses.Services;

namespace JallaTia.WpfClasses.UserControls
{
    /// <summary>
    /// Interaction logic for ucTimePicker.xaml
    /// </summary>
    public partial class ucTimePicker : UserControl
    {
        /// <summary>
        /// The part the buttons act on: 0 for hour, 1 for minute, 2 for AM/PM. It starts at 0 and
        /// is set only by the GotFocus handlers, so focusing txbPoint keeps the last value.
        /// </summary>
        int Select = 0;
        public ucTimePicker()
        {
            InitializeComponent();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Select == 1)
                {
                    // The four boxes are joined and parsed so that DateTime handles the wrap. Only
                    // the minutes are written back, so 11:59 PM plus one minute shows 00 in the
                    // minute box while the hour stays 11.
                    DateTime dt = DateTime.Parse(txbHour.Text + txbPoint.Text + txbMin.Text + txbAMPM.Text);
                    string MIN = dt.AddMinutes(1).ToString("mm");
                    txbMin.Text = MIN;
                }
                else if (Select == 2)
                {
                    // Any text other than exactly AM becomes AM, including an empty box.
                    if (txbAMPM.Text == "AM")
                        txbAMPM.Text = "PM";
                    else
                        txbAMPM.Text = "AM";
                }
                else if (!string.IsNullOrEmpty(txbHour.Text) && !string.IsNullOrEmpty(txbMin.Text))
                {
                    // Hour steps move the whole time, so all three boxes are rewritten: 11:30 AM
                    // plus one hour gives 12, 30 and PM. The hh format pads to two digits, so 9
                    // shows as 09, and tt writes the current culture's AM/PM designator.
                    DateTime dt = DateTime.Parse(txbHour.Text + txbPoint.Text + txbMin.Text + txbAMPM.Text);
                    DateTime dt1 = dt.AddHours(1);
                    txbMin.Text = dt1.ToString("mm");
                    txbHour.Text = dt1.ToString("hh");
                    txbAMPM.Text = dt1.ToString("tt");
                }
                else
                {
                    // When the hour or minute box is empty, the step starts from the current clock
                    // time instead.
                    DateTime dt = DateTime.Now;
                    DateTime dt1 = dt.AddHours(1);
                    txbMin.Text = dt1.ToString("mm");
                    txbHour.Text = dt1.ToString("hh");
                    txbAMPM.Text = dt1.ToString("tt");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                // Any exception, such as text DateTime.Parse cannot read, is logged, and the boxes
                // are reset to the current time instead of being stepped.
                DateTime dt = DateTime.Now;
                txbHour.Text = dt.ToString("hh");
                txbMin.Text = dt.ToString("mm");
                txbAMPM.Text = dt.ToString("tt");
            }
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Select == 1)
                {
                    // Works like the up button in reverse: 00 minus one minute gives 59, and the
                    // hour is left as it was.
                    DateTime dt = DateTime.Parse(txbHour.Text + txbPoint.Text + txbMin.Text + txbAMPM.Text);
                    string MIN = dt.AddMinutes(-1).ToString("mm");
                    txbMin.Text = MIN;
                }
                else if (Select == 2)
                {
                    if (txbAMPM.Text == "AM")
                        txbAMPM.Text = "PM";
                    else
                        txbAMPM.Text = "AM";
                }
                else  if(!string.IsNullOrEmpty(txbHour.Text) && !string.IsNullOrEmpty(txbMin.Text))
                {
                    DateTime dt = DateTime.Parse(txbHour.Text + txbPoint.Text + txbMin.Text + txbAMPM.Text);
                    // 12:15 AM minus one hour gives 11, 15 and PM.
                    DateTime dt1 = dt.AddHours(-1);
                    txbMin.Text = dt1.ToString("mm");
                    txbHour.Text = dt1.ToString("hh");
                    txbAMPM.Text = dt1.ToString("tt");
                }
                else
                {
                    DateTime dt = DateTime.Now;
                    DateTime dt1 = dt.AddHours(-1);
                    txbMin.Text = dt1.ToString("mm");
                    txbHour.Text = dt1.ToString("hh");
                    txbAMPM.Text = dt1.ToString("tt");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                DateTime dt = DateTime.Now;
                txbHour.Text = dt.ToString("hh");
                txbMin.Text = dt.ToString("mm");
                txbAMPM.Text = dt.ToString("tt");
            }
        }
        private void txbMin_GotFocus(object sender, RoutedEventArgs e)
        {
            Select = 1;
        }

        private void txbHour_GotFocus(object sender, RoutedEventArgs e)
        {
            Select = 0;
        }

        /// <summary>
        /// IsValidHour tests the first digit times ten plus the new digit; for example, "1" then
        /// "3" gives 10+3=13, which is rejected: the box is cleared and takes "3" instead.
        /// </summary>
        private void txbHour_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Handled set to true blocks the typed text. The branch below can still let a
                // rejected digit through after clearing the box.
                e.Handled = !IsValidHour(((TextBox)sender).Text, e.Text);
                if (e.Handled)
                {
                    var returnTuple = this.IsThisNumber(e.Text);
                    // A non-digit keeps Handled true and leaves the box as it is.
                    if (returnTuple.Item1 == true)
                    {
                        // Num1 is the whole current value, not its tens as in IsValidHour. With 12
                        // in the box and 5 typed, IsValidHour tests 10+5=15 and this line tests
                        // 5+12=17. So the box is cleared and the 5 is still blocked, which leaves
                        // the box empty.
                        int Num1 = int.Parse(((TextBox)sender).Text);
                        txbHour.Text = "";
                        // The cleared box takes the typed digit as its first one.
                        if (returnTuple.Item2 + Num1 <= 12)
                            e.Handled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void txbMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Same scheme with 59 as the limit. With 6 in the box, typing 0 tests 60+0=60 in
                // IsValidMin and is rejected. Then 0+6=6 passes here, so the box is cleared and
                // shows 0.
                e.Handled = !IsValidMin(((TextBox)sender).Text, e.Text);
                if (e.Handled)
                {
                    var returnTuple = this.IsThisNumber(e.Text);
                    if (returnTuple.Item1 == true)
                    {
                        int Num1 = int.Parse(((TextBox)sender).Text);
                        txbMin.Text = "";
                        if (returnTuple.Item2 + Num1 <= 59)
                            e.Handled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                // Unlike the other handlers, this one rethrows after logging, so the exception
                // leaves the handler.
                throw ex;
            }
        }
        /// <summary>
        /// Returns (true, value) for text int.TryParse accepts, otherwise (false, 0), because
        /// TryParse sets its out value to 0 on failure.
        /// </summary>
        public Tuple<bool, int> IsThisNumber(string text)
        {
            try
            {
                int input = 0;
                if (int.TryParse(text, out input))
                {
                    return Tuple.Create<bool, int>(true, input);
                }
                else
                {
                    return Tuple.Create<bool, int>(false, input);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return null;
            }
        }
        public bool IsValidHour(string PreviousValue, string str)
        {
            try
            {
                int input = 0;
                if (int.TryParse(str, out input))
                {
                    if (PreviousValue == "")
                        PreviousValue = "0";
                    int PrevInput = 0;
                    // FirstOrDefault gives the first character, and adding the string 0 appends a
                    // zero, so a previous value of 1 becomes 10 and only the first digit counts.
                    // For example, 1 then 2 tests 10+2=12 and passes. An empty value was turned
                    // into 0 above, giving 0 plus the digit, so any single first digit is
                    // accepted.
                    if (int.TryParse((PreviousValue.FirstOrDefault()) + 0.ToString(), out PrevInput) && PrevInput + input <= 12)
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return false;
            }
        }
        public bool IsValidMin(string PreviousValue, string str)
        {
            try
            {
                int input = 0;
                if (int.TryParse(str, out input))
                {
                    if (PreviousValue == "")
                        PreviousValue = "0";
                    int PrevInput = 0;
                    // Same tens check as IsValidHour, against 59: 5 then 9 tests 50+9=59 and
                    // passes.
                    if (int.TryParse((PreviousValue.FirstOrDefault()) + 0.ToString(), out PrevInput) && PrevInput + input <= 59)
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return false;
            }
        }

        private void CommandBinding_CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Setting CanExecute to false with Handled true disables the bound command and
                // stops the query from routing further up.
                e.CanExecute = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Same as the paste handler, for whichever command the markup binds to this
                // method.
                e.CanExecute = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }
        public DateTime? GetTime()
        {
            try
            {
                string hour = "", min = "", AMPM = "", point = "";
                // Dispatcher.Invoke is synchronous, so the text is copied on the control's thread
                // before the checks below run. GetTime can therefore be called from another
                // thread.
                txbHour.Dispatcher.Invoke(new Action(() =>
                {
                     hour = txbHour.Text;
                     min = txbMin.Text;
                     AMPM = txbAMPM.Text;
                     point = txbPoint.Text;
                }));
                // txbPoint is not checked for empty. DateTime.Parse with no date part returns the
                // given time on today's date.
                if (!string.IsNullOrEmpty(hour) && !string.IsNullOrEmpty(min) && !string.IsNullOrEmpty(AMPM))
                    return DateTime.Parse(hour + point + min + AMPM);
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Text that does not parse is logged and gives null, the same result as an empty
                // box.
                ClassExceptions.exception(ex);
                return null;
            }

        }
        public void ClearTime()
        {
            try
            {
                // txbPoint and Select are left unchanged.
                txbHour.Text = "";
                txbMin.Text = "";
                txbAMPM.Text = "";
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }

        }
        public void SetTime(DateTime? newTime)
        {
            try
            {
                // A null time leaves the boxes as they are, and ClearTime is the way to empty
                // them. In an English culture, 14:05 becomes 02, 05 and PM.
                if (newTime.HasValue)
                {
                    txbHour.Text = newTime?.ToString("hh");
                    txbMin.Text = newTime?.ToString("mm");
                    txbAMPM.Text = newTime?.ToString("tt");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void txbAMPM_GotFocus(object sender, RoutedEventArgs e)
        {
            // Makes both buttons flip the designator instead of stepping the time.
            Select = 2;
        }
    }
}
