/*
 * Screen orientations; Unknown is the zero default, never offered.
 */
namespace BrightAuthorZoneConverter.Enums
{
	public enum MonitorOrientation
	{
		Unknown,
		Landscape,
		Portrait
	}
}
