/*
 * Stored Telegram settings: a phone number, hash code and API id.
 */
using System;

namespace JallaTia.WpfClasses.Models
{
    public class TelegramConfig : Entity
    {
        public string PhoneNumber { get; set; }

        public string HashCode { get; set; }

        public string ApiId { get; set; }

    }
}
