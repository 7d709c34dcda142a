using System.Drawing;

namespace BrightAuthorZoneConverter.Entities
{
    /// <summary>
    /// Page body settings: size and background colour applied to the converted page.
    /// </summary>
    public class BodyData
    {
        /// <summary>
        /// Width.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Height.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Background color.
        /// </summary>
        public Color BgColor { get; set; }
    }
}
