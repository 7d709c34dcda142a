/*
 * Maps a numeric resolution code to its resolution or video-standard name through a fixed table
 * indexed by the code. Lookup is a single bounds check against the table length, so codes past the
 * end yield an empty string rather than an exception.
 */
using System;

namespace BrightAuthorZoneConverter
{
    public class ScreenResolution
    {
        /// <summary>
        /// Entries are positional: the array index is the code, so inserting or removing an entry
        /// shifts every code after it. Index 0 is "Undefined" and the last index is 101. Many names
        /// recur at several codes, such as 1920x1080x60p at 7, 33 and 68, so a name does not map
        /// back to one code.
        /// </summary>
        private static readonly string[] resolutions = new string[] {
            "Undefined",  //0
		
			"1360x768x60p", //1
			"1280x800x60p", //2
			"1280x768x60p", //3
			"1024x768x60p", //4
			"800x600x60p",  //5
			"640x480x60p",  //6
			
			"1920x1080x60p", //7 
			"1920x1080x59.94p", //8 
			"1920x1080x50p", //9 
			"1920x1080x30p",//10
			"1920x1080x29.97p",//11
			"1920x1080x24p",//12
			
			"1920x1080x60i",//13
			"1920x1080x59.94i",//14
			"1920x1080x50i", //15
			
			"1280x720x60p",  //16
			"1280x720x59.94p",//17
			"1280x720x50p",  //18
			
			"720x576x50p",   //19
			"720x480x60p",   //20
			"720x480x59.94p",//21
			
			"NTSC-COMPONENT",//22
			"PAL-COMPONENT", //23
			"NTSC-M",        //24
			"NTSC-M-JPN",    //25
			"PAL-I",         //26
			"PAL-BG",        //27
			"PAL-N",         //28
			"PAL-NC",        //29
			"PAL-M",         //30
			
			"800x600x60p",   //31
			"640x480x60p",   //32
			
			"1920x1080x60p",    //33
			"1920x1080x59.94p",    //34
			"1920x1080x50p",    //35
			"1920x1080x30p",    //36
			"1920x1080x29.97p", //37
			"1920x1080x24p",    //38
			"1920x1080x60i",    //39
			"1920x1080x59.94i", //40
			"1920x1080x50i",    //41
			
			"1280x720x60p",   //42
			"1280x720x59.94p",   //43
			"1280x720x50p",   //44
			"720x576x50p",    //45
			"720x480x60p",    //46
			"720x480x59.94p", //47
			
			"NTSC-COMPONENT", //48
			"PAL-COMPONENT",  //49
			"NTSC-M",         //50
			"NTSC-M-JPN",     //51
			"PAL-I",          //52
			"PAL-BG",         //53
			"PAL-N",          //54
			"PAL-NC",         //55
			"PAL-M",          //56
			
			"1360x768x60p",   //57
			"1280x800x60p",   //58
			"1280x768x60p",   //59
			"1024x768x75p",   //60
			"800x600x75p",    //61
			"640x480x60p",    //62
			
			"1920x1080x60i",		// 63
			"1920x1080x29.97p",		// 64
			"1920x1080x50p",		// 65
			"1920x1080x59.94i",		// 66
			"1920x1080x50i",		// 67
			"1920x1080x60p",		// 68
			
			"1280x800x60p", 		// 69
			"1280x768x60p", 		// 70
			"1280x720x60p",			// 71
			"1280x720x59.94p", 		// 72
			"1280x720x50p", 		// 73
			"720x480x60p", 			// 74
			"720x576x50p", 			// 75
			
			"1360x768x60p", 		// 76
			"1024x768x75p",			// 77
			"800x600x75p", 			// 78
			"640x480x60p",			// 79
			
			"NTSC-M", 				// 80
			"PAL-I", 				// 81
			"NTSC-M-JPN", 			// 82
			"PAL-BG", 				// 83
			"PAL-N", 				// 84
			"PAL-NC", 				// 85
			"PAL-M",  				// 86
			
			"1920x1080x60i",		// 87
			"1920x1080x59.94i",		// 88
			"1920x1080x50i",		// 89
			"1280x720x60p",			// 90
			"1280x720x59.94p", 		// 91
			"1280x720x50p", 		// 92
			"720x480x60p", 			// 93
			"720x576x50p", 			// 94
			
			"NTSC-M", 				// 95
			"PAL-I", 				// 96
			"NTSC-M-JPN", 			// 97
			"PAL-BG", 				// 98
			"PAL-N", 				// 99
			"PAL-NC", 				// 100
			"PAL-M",  				// 101
       };
      
        public static String GetResolution(int code) {
			// Only the upper bound is checked; with 102 entries, code 101 returns "PAL-M" while
			// 102 or more falls through to the empty result.
			if ( resolutions.Length > code ) {
	   			return resolutions[code];
			}
			// Out-of-range codes give String.Empty instead of null, so the result can be used
			// directly as text.
			return String.Empty;
		}

    }
}
