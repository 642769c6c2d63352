// Stand-in for the `telegram` messenger library, which no registry here serves.
// The messenger's servers can't be reached, so a send is delivered into a local outbox
// folder for the phone number: TelegramOutbox/<phone> under the current directory.
using System;
using System.Collections.Generic;
using System.IO;

namespace telegram
{
    /// <summary>
    /// Sends the queued files (lstPath) and keeps the queue of text messages (lstMassage).
    /// </summary>
    public class csSendFile
    {
        public static List<string> lstMassage = new List<string>();
        public static List<string> lstPath = new List<string>();

        /// <summary>
        /// An account can be reached when a phone number, a positive api id and a hash are given.
        /// </summary>
        public static bool IsConnectToTelegram(string phone, int apiId, string hash)
        {
            return !string.IsNullOrWhiteSpace(phone) && apiId > 0 && !string.IsNullOrWhiteSpace(hash);
        }

        /// <summary>
        /// Copies every queued file into the phone's outbox and empties lstPath.
        /// </summary>
        public void SendFile(string phone, string hash, int apiId, bool callFromUI)
        {
            if (!IsConnectToTelegram(phone, apiId, hash))
                throw new InvalidOperationException("No messenger account for " + phone);
            var outbox = Outbox(phone);
            foreach (var path in lstPath.ToArray())
                File.Copy(path, Path.Combine(outbox, Path.GetFileName(path)), true);
            lstPath.Clear();
        }

        internal static string Outbox(string phone)
        {
            return Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "TelegramOutbox", phone)).FullName;
        }
    }

    /// <summary>
    /// Sends the text messages queued on csSendFile.lstMassage.
    /// </summary>
    public class csSendMessage
    {
        /// <summary>
        /// Appends every queued message to messages.txt in the phone's outbox and empties the queue.
        /// </summary>
        public void sendTextMessage(string phone)
        {
            File.AppendAllLines(Path.Combine(csSendFile.Outbox(phone), "messages.txt"), csSendFile.lstMassage.ToArray());
            csSendFile.lstMassage.Clear();
        }
    }
}
