/*
 * One backup destination of a task: a path plus server name and credentials.
 */
namespace JallaTia.WpfClasses.Models
{
    public class DestinationModel : Entity
    {
        public int TaskID { get; set; }
        public string SelectedPath { get; set; }
        public string ServerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Calls ToString on SelectedPath, so a null path throws NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return SelectedPath.ToString();
        }
    }
}
