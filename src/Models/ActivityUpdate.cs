/*
 * Carries an activity's ID and its new Read value to the update command.
 */
namespace PriraZo.Models
{
    public class ActivityUpdate
    {
        public int ID { get; set; }

        public bool Read { get; set; }
    }
}
