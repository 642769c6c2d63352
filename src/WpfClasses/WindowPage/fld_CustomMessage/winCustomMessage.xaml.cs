/*
 * Edits a message template for one task, or for every task, and saves it through DatabaseServices.
 * Construction loads the stored text into txtView and the token into txtToken, keyed by the task
 * id kept in Taskid, which is 0 when the parameterless constructor is used. The placeholder
 * buttons append tokens such as {BACKNAME} or {DATE} to the end of the text, while the two preset
 * buttons replace the whole text. Each of those buttons then calls FocusOnEnd so typing continues
 * at the end. Save writes for Taskid only and Save All writes for every task; each closes the
 * window only when its writes succeed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;

namespace JallaTia.WpfClasses.WindowPage.fld_CustomMessage
{
    /// <summary>
    /// Interaction logic for winCustomMessage.xaml
    /// </summary>
    public partial class winCustomMessage : Window
    {
        #region Properies

        /// <summary>
        /// Task id the single save writes against; only the int constructor sets it, so it stays 0
        /// after the parameterless one.
        /// </summary>
        private int Taskid;
        #endregion

        #region Constructor
        public winCustomMessage()
        {
            InitializeComponent();
            // Calling Load with its default argument queries the message and token for task id 0.
            Load();
        }
        public winCustomMessage(int TaskID)
        {
            InitializeComponent();
            Taskid = TaskID;
            Load(TaskID);
        }
        #endregion

        /// <summary>
        /// Message and token come from two separate DatabaseServices calls; if the first one
        /// throws, txtToken keeps its current text and the error goes to ClassExceptions.
        /// </summary>
        private void Load(int taskID = 0)
        {
            try
            {
                txtView.Text = new DatabaseServices().LoadCustomMessage(taskID);
                txtToken.Text = new DatabaseServices().LoadToken(taskID);
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnBackupName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Appends rather than replaces, with a trailing space so the next token or word
                // stays separate; for example "Hi " becomes "Hi {BACKNAME} ".
                txtView.Text = txtView.Text + "{BACKNAME} ";
                FocusOnEnd();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnReadyMessage1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Replaces any text already typed with a fixed preset instead of appending to it.
                txtView.Text = " 1;بکاپ ارسال شد ";
                FocusOnEnd();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnReadyMessage2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Also replaces the whole text, here with the " 1;" prefix followed by the
                // {BACKNAME} token and no trailing space.
                txtView.Text = " 1;" + "{BACKNAME}";
                FocusOnEnd();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnDate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtView.Text = txtView.Text + ("{DATE} ");
                FocusOnEnd();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtView.Text = txtView.Text + ("{TIME} ");
                FocusOnEnd();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty template is refused before any database call, and the window stays
                // open.
                if (!String.IsNullOrEmpty(txtView.Text))
                {
                    // Saves for Taskid only; the window closes on success and stays open on
                    // failure so the user can try again.
                    if (new DatabaseServices().SaveCustomMessage(txtView.Text, txtToken.Text, Taskid))
                    {
                        MessageBox.Show("قالب پیام با موفقیت ذخیره شد");
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("قالب پیام ذخیره نشد");
                    }
                }
                else
                {
                    MessageBox.Show("متن پیام خالی است ");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnDiscard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtView.Text = txtView.Text + ("{EMAIL} ");
                FocusOnEnd();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the text and focuses the box directly; FocusOnEnd is not needed because
                // the caret can only sit at index 0.
                txtView.Text = String.Empty;
                txtView.Focus();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        /// <summary>
        /// Moves the caret after the last character, scrolls horizontally to that character's right
        /// edge and focuses the box, so an appended token stays visible; with the text "ab{DATE} "
        /// the caret goes to index 9.
        /// </summary>
        private void FocusOnEnd()
        {
           txtView.CaretIndex= txtView.Text.Length;
            var rectLocate = this.txtView.GetRectFromCharacterIndex(this.txtView.CaretIndex);
            txtView.ScrollToHorizontalOffset(rectLocate.Right);
            txtView.Focus();
        }

        /// <summary>
        /// Writes the same text and token to every task from GetAllTasks, with one save per task. A
        /// failed save does not stop the loop, so the remaining tasks are still written and the
        /// window stays open with a failure message. With no tasks success stays true and success is
        /// shown.
        /// </summary>
        private void btnSaveAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var success = true;
                if (!String.IsNullOrEmpty(txtView.Text))
                {
                    var Tasks=new DatabaseServices().GetAllTasks();
                    foreach (var task in Tasks)
                    {
                        // Each task gets its own DatabaseServices instance and save call; the
                        // empty block means a successful save leaves the success flag unchanged.
                        if (new DatabaseServices().SaveCustomMessage(txtView.Text, txtToken.Text, task.TaskID)) { }
                        else
                        {
                            success = false;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("متن پیام خالی است ");
                    // Returning here skips the success or failure message below, so only the
                    // empty-text notice is shown.
                    return;
                }
                if (success)
                {
                    MessageBox.Show("قالب پیام برای تمامی وظایف با موفقیت ذخیره شد");
                    this.Close();
                }
                else
                {
                    MessageBox.Show("قالب پیام ذخیره نشد");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }
    }
}
