/*
 * Checks whether a SQL Server instance accepts the given login by opening a connection and running
 * a query against the server's database catalog. On success it returns true. Any failure is
 * logged, shown to the user and returns false.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Data.SqlClient;

namespace JallaTia.WpfClasses.Services
{
    public class ConnectToServerClass
    {
        public bool IsValidServer(string ServerName, string UserName, string Password)
        {
            try
            {
                var builder = new SqlConnectionStringBuilder();
                builder.DataSource = ServerName ?? string.Empty;
                builder.UserID = UserName ?? string.Empty;
                builder.Password = Password ?? string.Empty;
                string connectionString = builder.ConnectionString;
                // The password is masked as *** in the developer log entry.
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(ServerName, UserName, "***"));

                // The connection is closed after the query, so a successful check gives it back
                // to the pool.
                SqlConnection DbConnection = new SqlConnection(connectionString);
                DbConnection.Open();

                // The query only has to execute, and its rows are never read, so getting past
                // ExecuteReader shows that the login can read the catalog.
                SqlCommand cmdSql = new SqlCommand("select * from sysdatabases", DbConnection);
                SqlDataReader sqlreader = cmdSql.ExecuteReader();
                sqlreader.Close();
                DbConnection.Close();
                if (sqlreader != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Connection, login and query errors all end here, including a timeout from Open.
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
                return false;
            }
        }
    }
}
