/*
 * Defines two named text conversion choices, with ordinal values zero and one.
 */
namespace BrightAuthorZoneConverter.Enums
{
    public enum TextConvertionType
    {
        TextToFullScreenLiveText,
        TextToImage
    }
}
