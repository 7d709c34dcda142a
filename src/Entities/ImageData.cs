using System;

namespace BrightAuthorZoneConverter.Entities
{
    /// <summary>
    /// One image or video zone as the page script lays it out.
    /// </summary>
    public class ImageData
    {
        /// <summary>
        /// Element id, else the zone's number.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// X.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Y.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Width.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Height.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// True for a video zone.
        /// </summary>
        public bool IsVideoZone { get; set; }

        /// <summary>
        /// Media source.
        /// </summary>
        public Uri Src { get; set; }
    }
}
