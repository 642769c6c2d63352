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
		/// <param name="SeletctOrUnselectAllInstance">همه با هم انتخاب یا هیچکدام انتخاب </param>
		/// <returns>لیست نمونه های دیتابیس</returns>
		public List<DatabaseModel> GetAllDatabaseInSqlServer( string ServerName, string UserName, string Password,bool SeletctOrUnselectAllInstance )
		{
			var lstIstantes = new List<DatabaseModel>();
			try
			{
				var con = new SqlConnection(new SqlConnectionStringBuilder
				{
					DataSource = ServerName ?? "",
					UserID = UserName ?? "",
					Password = Password ?? ""
				}.ConnectionString);
				con.Open();
				var da = new SqlCommand("select * from sysdatabases", con);

				var reaedr = da.ExecuteReader();

				while ( reaedr.Read() )
					lstIstantes.Add(new DatabaseModel
					{
						TitleDatabase = reaedr[0].ToString(),
						SelectedDatabase = SeletctOrUnselectAllInstance
					});
				reaedr.Close();
				con.Close();

				return lstIstantes;
			}
			catch ( Exception exception )
			{
				ClassExceptions.exception(exception);
                GartevelMessageBox.csGartevelMessageBox.Show(exception.Message);
			}
			return lstIstantes;
		}
	}
}
