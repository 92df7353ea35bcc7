/*
 * Immutable pair of height and width, both set only by the constructor.
 */
namespace DND5E.Core.Models
{
    public class Scaling
    {
        public Scaling(int height, int width)
        {
            this.Height = height;
            this.Width = width;
        }


        public int Height { get; private set; }

        public int Width { get; private set; }


    }
}
