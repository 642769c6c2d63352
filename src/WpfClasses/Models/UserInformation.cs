/*
 * A user's profile: id, MAC address, email, name, expiry date, role title and id, and creation
 * date.
 */
using System;

namespace JallaTia.WpfClasses.Models
{
    public class UserInformation
    {
        public long UserId { get; set; }
        public string MacAddress { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public DateTime ExpireDate { get; set; }
        public string RoleTitle { get; set; }
        public int RoleId { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
