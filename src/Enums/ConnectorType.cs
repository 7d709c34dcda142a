/*
 * Video connector kinds; Unknown is the zero default, never offered.
 */
namespace BrightAuthorZoneConverter.Enums
{
	public enum ConnectorType
	{
		Unknown,
		VGA,
		HDMI,
		Component
	}
}
