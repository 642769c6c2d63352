/*
 * Base class that gives each stored model an int Id, which [Key] marks as its primary key.
 */
using System.ComponentModel.DataAnnotations;

namespace JallaTia.WpfClasses.Models
{
    public class Entity
    {
        [Key]
        public int Id { get; set; }

    }
}
