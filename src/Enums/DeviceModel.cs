/*
 * Player models; Unknown is the zero default, never offered.
 */
namespace BrightAuthorZoneConverter.Enums
{
	public enum DeviceModel
	{
		Unknown,
		HD120,
		HD220,
		HD1020,
		XD230,
		XD1030,
		XD1230,
		HD110,
		HD210,
		HD410,
		HD810,
		HD1010,
		TD1012
	}
}
