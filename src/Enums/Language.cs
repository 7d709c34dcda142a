/*
 * Interface languages; Unknown is the zero default, never offered.
 */
namespace BrightAuthorZoneConverter.Enums
{
	public enum Language
	{
		Unknown,
		English,
		French,
		Italian,
		German,
		Spanish,
		Swedish
	}
}
