using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using wpf = System.Windows.Controls;

namespace JallaTia.WpfClasses.Services
{
	/// <summary>
	/// کلاس نمایش نمونه های دیتابیس سرور
	/// </summary>
	public class ShowInstancesDatabase
	{
		/// <summary>
		/// گرفتن لیست نمونه های دیتابیس سمت کلاینت
		/// </summary>
		/// <param name="ServerName">نام سرور</param>
		/// <param name="UserName">یوزر</param>
		/// <param name="Password">رمز کاربر</param>
		/// <param name="SelectOrUnselectAllInstance">همه با هم انتخاب یا هیچکدام انتخاب </param>
		/// <returns>لیست نمونه های دیتابیس</returns>
		public List<DatabaseModel> GetAllDatabaseInSqlServer( string ServerName, string UserName, string Password,bool SelectOrUnselectAllInstance )
		{
			var lstInstances = new List<DatabaseModel>();
			try
			{
				// Null arguments become empty strings. Without integrated security, the given SQL
				// login is used.
				var con = new SqlConnection(new SqlConnectionStringBuilder
				{
					DataSource = ServerName ?? "",
					UserID = UserName ?? "",
					Password = Password ?? ""
				}.ConnectionString);
				con.Open();
				// sysdatabases lists every database on the server, and column 0 is its name.
				var command = new SqlCommand("select * from sysdatabases", con);

				var reader = command.ExecuteReader();

				while ( reader.Read() )
					lstInstances.Add(new DatabaseModel
					{
						TitleDatabase = reader[0].ToString(),
						SelectedDatabase = SelectOrUnselectAllInstance
					});
				reader.Close();
				con.Close();

				return lstInstances;
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception(exception);
                GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
			}
			// On failure the list holds whatever was read before it, often nothing.
			return lstInstances;
		}
	}
}
