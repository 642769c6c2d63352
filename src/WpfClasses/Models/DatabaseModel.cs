/*
 * One database entry of a task, with a flag for whether it is selected and flags for where its
 * backup is sent.
 */
namespace JallaTia.WpfClasses.Models
{
    public class DatabaseModel : Entity
    {
        public int TaskID { get; set; }
        public string TitleDatabase { get; set; }
        public bool SelectedDatabase { get; set; }
        public bool SendToTelegram { get; set; }
        public bool SendToEmail { get; set; }
        public bool? SendSMS { get; set; }
        /// <summary>
        /// Joins the title and the flag, for example "Sales True"; a null title gives " True",
        /// because concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {
            return TitleDatabase + " " + SelectedDatabase.ToString();
        }
    }
}
