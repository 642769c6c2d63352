/*
 * Stored user entity. Compared with UserInformation it inherits Id from Entity and adds
 * RememberMe, but it has no MacAddress.
 */
using System;

namespace JallaTia.WpfClasses.Models
{
    public class UserModel : Entity
    {
        public long UserId { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public DateTime ExpireDate { get; set; }
        public string RoleTitle { get; set; }
        public DateTime CreateDate { get; set; }
        public bool RememberMe { get; set; }
        public int RoleId { get; set; }
    }
}
