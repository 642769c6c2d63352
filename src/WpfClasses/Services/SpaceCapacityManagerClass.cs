using System;
using System.Net;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using RestSharp;
using wpf = System.Windows.Controls;

namespace JallaTia.WpfClasses.Services
{
	/// <summary>
	/// کلاس مدیریت فضای ابری
	/// </summary>
	public class SpaceCapacityManagerClass
	{
        /// <summary>
        ///  گرفتن درصد باقی مانده فضای کاربر سمت سرور
        /// </summary>
        /// <param name="email">ایمیل کاربر</param>
        /// <returns>در صورت خطا خالی</returns>
        public double GetRemainingSpaceUserAndPercentage( string email )
		{
			// 0 is returned on failure or when the status is not OK.
			var percent = 0;
			try
			{
				var client = new RestClient(ConstantVariable.UrlWeb);
				var request = new RestRequest("api/User", Method.GET);
				request.AddParameter("email", email);
				var response = client.Execute(request);
				if ( response.StatusCode == HttpStatusCode.OK )
				{
					var result = response.Content;
				    if (result.Contains("/"))
				    {
				        // "/" is taken as the decimal separator too, and the fraction is dropped.
				        // Both "57/83" and "57.83" give 57.
				        result = result.Replace("/", ".");
                    }
					var nPosition = result.IndexOf(".", System.StringComparison.Ordinal);
					// A whole number has no separator and is taken as it is.
					var value = nPosition < 0 ? result : result.Substring(0, nPosition);
                    
                    // ProcessBarValue is updated only on a successful read.
                    ConstantVariable.ProcessBarValue = Convert.ToDouble(value);
                    return Convert.ToDouble(value);
				}
			}
			catch ( Exception exception )
			{
                // The error dialog is marshalled to the UI thread so this method can run on a
                // worker.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(exception);
                    GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
                });
                    percent = 0;
			}
			return percent;
		}

		/// <summary>
		/// گرفتن فضای ابری کاربر
		/// </summary>
		/// <param name="email">ایمیل</param>
		/// <returns>در صورت خطا صفر برمیگرداند</returns>
		public int GetSpace( string email)
		{
			var percent = 0;
			try
			{
				var client = new RestClient(ConstantVariable.UrlWeb);
				var request = new RestRequest("api/Information", Method.GET);
				request.AddParameter("email", email);
				var response = client.Execute(request);
				if ( response.StatusCode == HttpStatusCode.OK )
				{
					// The body must be a plain integer. Anything else throws, is caught, and 0 is
					// returned.
					return int.Parse(response.Content);
				}
			}
			catch ( Exception exception )
			{
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(exception);
                    GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
                });
                percent = 0;
			}
			return percent;
		}
	}
}
