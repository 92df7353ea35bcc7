/*
 * Pairs a movement distance in feet with the text naming its source.
 */
namespace DND5E.Core.Models
{
    public class Speed
    {
        public int MovementInFeet;
        public string Source;

        public Speed(int speed, string source)
        {
            MovementInFeet = speed;
            Source = source;
        }
    }
}
