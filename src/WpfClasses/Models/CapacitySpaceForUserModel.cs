/*
 * Holds a user's remaining space and level; both are nullable, so either can be absent.
 */
namespace JallaTia.WpfClasses.Models
{
    public class CapacitySpaceForUserModel
    {
        public float? RemainingSpace { get; set; }
        public int? LevelUser { get; set; }
    }
}
