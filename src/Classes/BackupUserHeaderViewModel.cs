/*
 * Carries a user's header details: identity, contact and name fields, role, creation date, expiry
 * as both DateTime and display text, and remaining host space, which is null when not set.
 */
using System;

namespace JallaTia.Classes
{
    public class BackupUserHeaderViewModel
    {
        public long UserId { get; set;}
        public string MacAddress { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public DateTime ExpireDate { get; set; }
        public string StringExpireDate { get; set; }
        public string RoleTitle { get; set; }
        public int RoleId { get; set; }
        public DateTime CreateDate { get; set; }
        public double? RemainHostSpace { get; set; }

    }
}
