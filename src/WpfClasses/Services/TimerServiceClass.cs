/*
 * Periodically checks that the machine identity stored on the server still matches this machine,
 * and sends notices if it does not. CheckTimer starts a System.Timers.Timer whose Elapsed handler
 * runs every six hours, the first time after six hours. The handler fetches the stored ID for
 * ConstantVariable.UserID and rebuilds the local one from the first network adapter's address plus
 * the first disk's serial. On a mismatch it optionally writes a service event, then sends SMS and
 * email, and a Telegram message when a Telegram configuration exists.
 */
using System;
using System.ServiceProcess;
using System.Timers;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using wpf = System.Windows.Controls;

namespace JallaTia.WpfClasses.Services
{
	/// <summary>
	/// کلاس تایمر سرویس
	/// </summary>
	public static class TimerServiceClass
	{
		/// <summary>
		/// Holds the timer started by CheckTimer, which keeps it referenced while it runs.
		/// </summary>
		private static Timer bTimer;

		/// <summary>
		/// بررسی تایمر
		/// </summary>
		public static void CheckTimer()
		{
			try
			{
				bTimer = new Timer();
				bTimer.Elapsed += CheckTimerValidMACId;
				bTimer.Interval = 21600000; //21600000  6 Hour =21600000
				bTimer.Enabled = true;
				bTimer.Start();
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception(exception);
			}
		}

		/// <summary>
		/// بررسی درستی آدرس فیزیکی
		/// </summary>
		/// <param name="source">سورس</param>
		/// <param name="e">مقدار </param>
		private static void CheckTimerValidMACId( object source, ElapsedEventArgs e )
		{
			try
			{
				var enableClass = new EnableAppClass();
				var macIdFromServerOld = enableClass.GetMACIdFromServer(ConstantVariable.UserID);
				var enableApp = new EnableAppClass();
				// An empty answer means the server call failed or held no stored ID; nothing is
				// compared or sent until the next tick.
				if ( string.IsNullOrEmpty(macIdFromServerOld) == false )
				{
					var macid = enableApp.GetMACAddressFromCurrentPC()+ enableApp.GetHardSerialNumber();
					// The comparison is exact and case-sensitive, so the server must hold the
					// adapter address followed directly by the disk serial, with no separator.
					if ( macIdFromServerOld != macid )
					{

                        if (ConstantVariable.IsSaveEventInService)
						{
							var log = new ServiceLogEvents();
							log.WriteEvent(new[]
							{
								"LastMACIdFromServer Is : " + macIdFromServerOld
								+ ",," + ",," + ",,"
								+ "NowMACID Is : " + macid
							});
						}

						new Notification().SendSms("بکاپ منیجر: به علت اجرای نرم افزار بر روی سیستمی دیگر، عملیات متوقف شد  ",true);

						new Notification().SendEmail("Backup Manager", "به علت اجرای نرم افزار بر روی سیستمی دیگر، عملیات متوقف شد" , true);

						TelegramConfig ss = new TelegramDbConfig().LoadConfig();
						if (ss != null)
						{
							telegram.csSendFile.lstMassage.Add(
						new PersianDate().ChangeToPersianDate(DateTime.Now)
                        + "  به علت استفاده نرم افزار در رایانه ای دیگر عملیات متوقف شد."
						);
							new telegram.csSendMessage().sendTextMessage(ss.PhoneNumber);
						}

					}
				}
			}
			catch ( Exception exception )
			{
				// Errors are logged but not shown; the timer keeps running and the check repeats
				// at the next tick.
				ClassExceptions.exception(exception);
			}
		}
	}
}
