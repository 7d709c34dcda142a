using BrightAuthorZoneConverter.Enums;

namespace BrightAuthorZoneConverter.Entities
{
    /// <summary>
    /// Settings read from the source project that drive the conversion and export.
    /// </summary>
    public class ProjectData
    {
        /// <summary>
        /// Project name.
        /// </summary>       
        public string Name { get; set; }

        /// <summary>
        /// Path to project file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Export folder.
        /// </summary>
        public string ExportFolder { get; set; }

        /// <summary>
        /// Device model.
        /// </summary>
        public DeviceModel DeviceModel { get; set; }

        /// <summary>
        /// Video connector.
        /// </summary>
        public ConnectorType VideoConnector { get; set; }

        /// <summary>
        /// Screen resolution.
        /// </summary>
        public string ScreenResolution { get; set; }

        /// <summary>
        /// Monitor orientation.
        /// </summary>
        public MonitorOrientation MonitorOrientation { get; set; }

        /// <summary>
        /// Language.
        /// </summary>
        public Language Language { get; set; }

        public TextConvertionType TextConvertionType { get; set; }

    }
}
