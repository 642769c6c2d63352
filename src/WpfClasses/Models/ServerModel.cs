/*
 * Server name and login credentials stored for a task.
 */
namespace JallaTia.WpfClasses.Models
{
    public class ServerModel : Entity
    {
        public int TaskID { get; set; }
        public string ServerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
