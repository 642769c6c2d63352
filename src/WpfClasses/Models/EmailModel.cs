/*
 * Stored email settings: sender and receiver addresses and a password.
 */
namespace JallaTia.WpfClasses.Models
{
    public class EmailModel : Entity
    {
        public int EmailId { get; set; }
        public string SenderAddress { get; set; }
        public string ReceiverAddress { get; set; }
        public string Password { get; set; }
    }
}
