/*
 * Stored phone number that SMS messages go to.
 */
namespace JallaTia.WpfClasses.Models
{
    public class SmsConfig : Entity
    {
        public string ReceiverPhoneNumber { get; set; }

    }
}
