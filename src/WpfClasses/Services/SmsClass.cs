/*
 * Keeps one receiver phone number in the SmsConfig table through BackupManagerContext. Saving
 * inserts a row when the table is empty and otherwise overwrites the first row; reading returns
 * the first row's number. Each call opens and disposes its own context. Errors are logged and
 * shown in a dialog, after which GetPhoneNumber returns an empty string, as it also does when no
 * row exists.
 */
using System;
using System.Linq;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using wpf = System.Windows.Controls;

namespace JallaTia.WpfClasses.Services
{
	/// <summary>
	/// کلاس پیامک
	/// </summary>
	public class SmsClass
	{
		/// <summary>
		/// ذخیره و ویرایش شماره تلفن
		/// </summary>
		/// <param name="phoneNumber">شماره تلفن</param>
		public void SaveOrEditSmsConfig( string phoneNumber )
		{
			try
			{
				using ( var myContext = new BackupManagerContext() )
				{
					var itemSmsConfig =
						myContext.SmsConfig.FirstOrDefault();
					// Only the first row is ever read or changed; any further rows are left as
					// they are.
					if ( itemSmsConfig == null )
					{
						//ذخیره شماره تلفن
                        SmsConfig item = new SmsConfig() { ReceiverPhoneNumber = phoneNumber };
                        myContext.SmsConfig.Add(item);
                        myContext.SaveChanges();
                    }
					else
					{
						// The row is fetched again through the same context, and its number is
						// changed in place before SaveChanges, so no new row is added.
						var FirstOrDefault = myContext.SmsConfig.FirstOrDefault();
						if (FirstOrDefault != null) FirstOrDefault.ReceiverPhoneNumber = phoneNumber;
						myContext.SaveChanges();
                        //ویرایش شماره تلفن
                    }
				}
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception(exception);
				GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
			}
		}

        /// <summary>
        ///دریافت شماره تلفن
        /// </summary>
        /// <returns>شماره تلفن کاربر</returns>
		public string GetPhoneNumber()
		{
			try
			{
				using ( var myContext = new BackupManagerContext() )
				{
					var itemSmsConfig = myContext.SmsConfig.FirstOrDefault();

					// A row holding a null number returns null, not an empty string.
					return itemSmsConfig == null ? string.Empty : itemSmsConfig.ReceiverPhoneNumber;
				}
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception(exception);
				GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
			}
			return string.Empty;
		}
	}
}
