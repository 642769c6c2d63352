using System;
using System.Net;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using Newtonsoft.Json;
using RestSharp;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winLogin.xaml
    /// </summary>
    public partial class winLogin : Window
    {
        public winLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks the web service for the user of this e-mail and password (POST api/Login). A user
        /// is stored and signed in, and when the server holds no id for it yet, this computer's id
        /// is registered; a failed request or an empty reply stores nothing.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!new EmailClass().IsValid(txbEmail.Text.Trim()))
                {
                    csGartevelMessageBox.Show("آدرس ایمیل درست نیست", "", MessageBoxButton.OK);
                    return;
                }

                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/Login", Method.POST);
                request.AddParameter("email", txbEmail.Text.Trim());
                request.AddParameter("password", txbPassword.Password);
                var response = client.Execute(request);
                var user = response.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject<UserInformation>(response.Content) : null;
                if (string.IsNullOrEmpty(user?.Email))
                {
                    csGartevelMessageBox.Show("ورود با شکست مواجه شد. ایمیل و کلمه عبور را بررسی کنید", "", MessageBoxButton.OK);
                    return;
                }

                new DatabaseServices().SaveUserDetail((int)user.UserId, user.FullName, user.Email, user.RoleId, user.RoleTitle, user.ExpireDate, chkRememberMe.IsChecked == true);
                ConstantVariable.Email = user.Email;
                ConstantVariable.UserID = user.UserId.ToString();
                ConstantVariable.password = txbPassword.Password;
                if (string.IsNullOrEmpty(user.MacAddress))
                {
                    var enableApp = new EnableAppClass();
                    enableApp.SendMACIdToServer(ConstantVariable.UserID, enableApp.GetMACAddressFromCurrentPC() + enableApp.GetHardSerialNumber());
                }
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
    }
}
