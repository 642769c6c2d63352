/*
 * A job's numeric ID paired with its title, as spelled JobTilte.
 */
namespace JallaTia.WpfClasses.Models
{
    public class JobModel
    {
        public int ID { get; set; }
        public string JobTilte { get; set; }
    }
}
