using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using RestSharp;
using wpf = System.Windows.Controls;

namespace JallaTia.WpfClasses.Services
{
	public class EnableAppClass
	{
		/// <summary>
		///     دریافت آدرس کامپیوتر
		/// </summary>
		/// <returns>آدرس فیزیکی</returns>
		public string GetMACAddressFromCurrentPC()
		{
			NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
			string sMacAddress = string.Empty;
			foreach ( NetworkInterface adapter in nics )
			{
				// Every adapter is visited, but only the first non-empty address is kept. An
				// adapter with an empty address leaves the string empty, so the next one is tried.
				// With no adapters the result is empty.
				if ( sMacAddress == string.Empty ) // only return MAC Address from first card
				{
					sMacAddress = adapter.GetPhysicalAddress().ToString();
				}
			}
			return sMacAddress;
		}



		/// <summary>
		///     ذخیره آدرس کامپیوتر در سرور
		/// </summary>
		/// <param name="UserID">کد کاربر</param>
		/// <param name="MACKID">آدرس فیزیکی</param>
		/// <returns>در صورت موفقیت بارگیری را ترو و در صورت عدم موفقیت مقدار فالس بر میگرداند</returns>
		public bool SendMACIdToServer( string UserID, string MACKID )
		{
			try
			{
				LogsDeveloperManagmentClass.CreateLogEvents( "", LogsDeveloperManagmentClass.Args( UserID, MACKID ) );
				var client = new RestClient( ConstantVariable.UrlWeb );
				var request = new RestRequest( "api/User", Method.GET );
				request.AddQueryParameter( "UserID", UserID );
				request.AddQueryParameter( "MACID", MACKID );
				// A failed request, or a body that does not deserialize to a bool, leaves Data at
				// its default, false.
				var result = client.Execute<bool>( request ).Data;
				return result;
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception( exception );
                GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
			}
			return false;
		}



		public string GetHardSerialNumber()
		{
			string s = "";
            try
            {

            
			List<HardDrive> hardDrives = new List<HardDrive>();
			ManagementObjectSearcher searcher = new ManagementObjectSearcher( "SELECT * FROM Win32_DiskDrive" );
			// Each drive WMI returns becomes a HardDrive, and a null SerialNumber is stored as
			// "None".
			foreach ( ManagementObject drive in searcher.Get() )
			{
				HardDrive hd = new HardDrive
				{
					Model = drive[ "Model" ].ToString(),
					Type = drive[ "InterfaceType" ].ToString(),
					SerialNo = drive[ "SerialNumber" ] == null ? "None" : drive[ "SerialNumber" ].ToString()
				};
				hardDrives.Add( hd );
			}
			// Only the first drive's serial is returned. No drives, or any failure, gives an empty
			// string.
			var s2 = hardDrives.FirstOrDefault();
            if (s2 != null)
                s = s2.SerialNo;
            }
            catch (Exception exception)
            {
                ClassExceptions.exception(exception);
            }

            return s;
		}

		/// <summary>
		///     گرفتن آدرس فیزیکی از سمت سرور
		/// </summary>
		/// <param name="UserID">کد کاربر</param>
		/// <returns>آدرس فیزیکی در صورت موفقیت و در صورت خطا بازگشت خالی</returns>
		public string GetMACIdFromServer( string UserID )
		{
			try
			{
				var client = new RestClient(ConstantVariable.UrlWeb);
				var request = new RestRequest("api/User", Method.GET);
				request.AddQueryParameter("UserID", UserID);
				var response = client.Execute(request);
				// The body is read as a quoted string whose first and last characters are cut, so
				// "\"ABC\"" gives ABC. A body of two characters or fewer, such as "\"\"", gives an
				// empty string.
				if (response?.Content?.Length > 2)
				{
					return response?.Content?.Substring(1, response.Content.Length - 2); ;
				}
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception( exception );
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// سخت افزار
	/// </summary>
	public class HardDrive
	{
	    private string _model;
	    private string _serialNo;
	    private string _type;

	    /// <summary>
	    /// مدل سخت افزار
	    /// </summary>
	    public string Model{ get => _model; set => _model = value; }

	    /// <summary>
	    /// نوع سخت افزار
	    /// </summary>
	    public string Type{get => _type; set => _type = value; }

	    /// <summary>
	    /// سریال نامبر سخت افزار
	    /// </summary>
	    public string SerialNo{get => _serialNo; set => _serialNo = value;}
	}
}
