/*
 * A plain data holder pairing a state's numeric id with its name.
 */
namespace Photographer.Models
{
    public class States
    {
        public int state_id { get; set; }
        public string state_name { get; set; }
    }
}
