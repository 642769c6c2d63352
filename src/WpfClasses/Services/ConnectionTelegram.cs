/*
 * Reports whether the stored Telegram settings can connect. It loads the config from the database
 * and passes the phone number, API id and hash to the Telegram sender. A missing config gives
 * false, and any error is logged and also gives false.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using System;
using System.Windows;

namespace JallaTia.WpfClasses.Services
{
    public class ConnectionTelegram
    {
        public bool IsConnectTelegram()
        {
            try
            {
                TelegramConfig config = new TelegramDbConfig().LoadConfig();
                if (config != null)
                {
                    // ApiId is stored as text. A non-numeric value makes int.Parse throw, which
                    // lands in the catch and returns false.
                    if (telegram.csSendFile.IsConnectToTelegram(config.PhoneNumber, int.Parse(config.ApiId), config.HashCode))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex);
                    LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(), null, 35, "IsConnectTelegram");
                });
            }
            return false;
        }
    }
}
