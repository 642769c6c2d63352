using System;
using System.Net.NetworkInformation;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using wpf = System.Windows.Controls;

namespace JallaTia.WpfClasses.Services
{
	/// <summary>
	/// کلاس شبکه
	/// </summary>
	public class NetworkClass
	{

		/// <summary>
		/// بررسی اینکه ریموت برقرار هست یا خیر
		/// </summary>
		/// <returns>در صورت وجود داشتن اینترنت مقدار مثبت و در صورت عدم وجود اینترنت مقدار منفی بر میگرداند</returns>
		public bool IsConnectNetwork()
		{
			try
			{
				// This only reports that some network connection is up. It does not prove the
				// server can be reached.
				return NetworkInterface.GetIsNetworkAvailable();
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception( exception);
				GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
			}
			return false;
		}
	}
}
