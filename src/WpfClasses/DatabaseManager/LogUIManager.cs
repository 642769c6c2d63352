/*
 * Mirrors backup history records into a WPF ListBox and drives a ProgressBar. Both controls are
 * given once to the constructor and kept for the object's life. AddLog and GetPercentagProcessBar
 * send their UI update through the application dispatcher, so they may be called from any thread.
 * AddAllLog adds directly on the thread that calls it. Failures are passed to
 * ClassExceptions.exception and shown in a csGartevelMessageBox dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using wpf = System.Windows.Controls;


namespace JallaTia.WpfClasses.DatabaseManager
{
	/// <summary>
	/// کلاس نمایش لاگ
	/// </summary>
	public class LogUIManager
	{
		/// <summary>
		/// لاگ اصلی
		/// </summary>
		public wpf.ListBox lbMainLog;
        /// <summary>
        /// The bar whose Value GetPercentagProcessBar sets; being readonly, it is fixed by the
        /// constructor.
        /// </summary>
        private readonly wpf.ProgressBar ProgressBarValue;

        /// <summary>
        /// ساخت نمونه جدید
        /// </summary>
        /// <param name="_listbox">لاگ اصلی</param>
        public LogUIManager(wpf.ListBox _listbox, wpf.ProgressBar _ProgressBarValue)
		{
			lbMainLog = _listbox;
            ProgressBarValue = _ProgressBarValue;
		}

		/// <summary>
		/// به روز رسانی لاگ
		/// </summary>
		/// <param name="history">مدل لاگ</param>
		public void AddLog(HistoryModel history)
		{
			try
			{
                Application.Current.Dispatcher.Invoke(delegate
                {
                    // Only BackupDate, HistoryID and Status are carried into the new item; any
                    // other property of the given model stays at its default.
                    lbMainLog.Items.Add(new HistoryModel()
				{
					BackupDate = history.BackupDate,
					HistoryID = history.HistoryID,
					Status = history.Status
				});
                });
            }
			catch ( Exception exception )
			{
                // The error report also goes through the dispatcher, because the message box is a
                // window and must be created on the UI thread.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(exception);
				GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
			});
			}
		}

		/// <summary>
		/// به روز رسانی همه لاگ ها
		/// </summary>
		/// <param name="lstAllLog">لاگ ها</param>
		public void AddAllLog( List<HistoryModel> lstAllLog )
		{
			try
			{
				// A null list adds nothing and raises no error; items are appended in list order
				// after those already shown.
				if ( lstAllLog != null )
					foreach ( var onelog in lstAllLog )
						lbMainLog.Items.Add(new HistoryModel()
						{
							BackupDate = onelog.BackupDate,
							HistoryID = onelog.HistoryID,
							Status = onelog.Status
						});
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception(exception);
                GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
             }
		}


		/// <summary>
		/// ValueProcess is set unchanged on the UI thread. WPF keeps a ProgressBar's Value within
		/// its Minimum and Maximum, so on the default 0 to 100 range 42.5 fills 42.5% and 150 shows
		/// full.
		/// </summary>
		public void GetPercentagProcessBar(double ValueProcess)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ProgressBarValue.Value = ValueProcess;
                });
            }
            catch (Exception exception)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(exception);
                    GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
                });
            }
        }
	}
}
