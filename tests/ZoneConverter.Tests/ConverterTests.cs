/*
 * Runs whole conversions end to end. Each test writes a page and its media into a fresh temp
 * folder and converts it with the options the form would pass. It then reads the .bpf project back
 * as XML and checks its zones, scaled boxes, colours and copied files. Converter events are
 * recorded in fields, and the test sets the Warning answer before converting. Pages are 1920x1080
 * by default and the project screen is 1280x720, so page lengths scale by two thirds.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using BrightAuthorZoneConverter;
using BrightAuthorZoneConverter.Entities;
using BrightAuthorZoneConverter.Enums;
using Xunit;

namespace ZoneConverter.Tests
{
    /// <summary>
    /// Converts pages made in a temp folder through Converter.Convert, as the form does.
    /// </summary>
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// A new random folder per test instance, so tests do not share pages or exports; Dispose
        /// removes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string export;
        /// <summary>
        /// Last message from ConvertionError and from Warning; null means that event was not
        /// raised.
        /// </summary>
        private string error;
        private string warning;
        /// <summary>
        /// Counts Converted events; a failed or declined conversion leaves it at zero.
        /// </summary>
        private int converted;
        /// <summary>
        /// Returned by the Warning handler: true lets the conversion go on after a warning, false
        /// stops it.
        /// </summary>
        private bool answer = true;

        public ConverterTests()
        {
            export = Path.Combine(folder, "export");
            Directory.CreateDirectory(export);
            // Registers this process for IE8 browser emulation, which conversions need, as the IE8
            // error test shows.
            RegistryManager.CheckKeys();
        }

        public void Dispose()
        {
            // Deletes the whole folder recursively, the export subfolder included.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Writes a solid white bitmap of the given size into the page folder, as PNG unless a
        /// format is given, and returns its name for use as a src.
        /// </summary>
        private string Image(string name, int width, int height, ImageFormat format = null)
        {
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.White);
                bitmap.Save(Path.Combine(folder, name), format ?? ImageFormat.Png);
            }
            return name;
        }

        /// <summary>
        /// Writes the body into a page whose name has a space, converts it, and returns the
        /// project, or null when no .bpf was written; failing and declined conversions show up that
        /// way. The style sets the body's size or colour, and the .z class places zones absolutely.
        /// </summary>
        private XDocument Convert(string body, TextConvertionType type = TextConvertionType.TextToFullScreenLiveText, string style = "width:1920px;height:1080px;", string exportFolder = null)
        {
            string page = Path.Combine(folder, "the menu.html");
            File.WriteAllText(page, "<!DOCTYPE html><html><head><title>Menu</title><style>body{margin:0;" + style
                + "} .z{position:absolute;display:block}</style></head><body>" + body + "</body></html>");
            var converter = new Converter();
            converter.Converted += (s, e) => converted++;
            converter.ConvertionError += (s, e) => error = e.Message;
            converter.Warning = (s, e) => { warning = e.Message; return answer; };
            // The screen is 1280x720 while the default body is 1920x1080, so positions and sizes
            // scale by 2/3.
            converter.Convert(new ProjectData
            {
                FilePath = page,
                ExportFolder = exportFolder ?? export,
                Name = "the menu",
                DeviceModel = DeviceModel.HD1020,
                VideoConnector = ConnectorType.HDMI,
                ScreenResolution = "1280x720x60p",
                MonitorOrientation = MonitorOrientation.Landscape,
                Language = Language.English,
                TextConvertionType = type
            });
            string project = Path.Combine(exportFolder ?? export, "the menu.bpf");
            return File.Exists(project) ? XDocument.Load(project) : null;
        }

        /// <summary>
        /// Reads the x, y, width and height child elements of a zone or text item as ints.
        /// </summary>
        private static int[] Box(XElement zone)
        {
            return new[] { "x", "y", "width", "height" }.Select(n => (int)zone.Element(n)).ToArray();
        }

        /// <summary>
        /// Reads the a, r, g and b attributes of a colour element as ints.
        /// </summary>
        private static int[] Argb(XElement color)
        {
            return new[] { "a", "r", "g", "b" }.Select(n => (int)color.Attribute(n)).ToArray();
        }

        [Fact]
        public void ImagesBecomeScaledImageZonesAndAreCopied()
        {
            // The frame's image gives no extra zone: only the two page images appear below.
            Image("a.png", 60, 30);
            Image("b.png", 60, 30);
            File.WriteAllText(Path.Combine(folder, "frame.html"), "<html><body><img src='b.png'></body></html>");
            var project = Convert("<img id='logo' class='z' src='a.png' style='left:300px;top:150px;width:600px;height:300px'>"
                + "<img class='z' src='b.png' style='left:0;top:600px;width:1920px;height:480px'>"
                + "<iframe src='frame.html'></iframe>");

            Assert.Equal(1, converted);
            Assert.Null(error);
            var zones = project.Descendants("zone").ToArray();
            // The element id names the first zone; the second has no id and takes its number, 2.
            Assert.Equal(new[] { "Zone_logo", "Zone_2" }, zones.Select(z => (string)z.Element("name")));
            Assert.All(zones, z => Assert.Equal("Images", (string)z.Element("type")));
            // 600x300 at 300,150 scales by 2/3 to 400x200 at 200,100; the second, 1920x480 at
            // 0,600, becomes 1280x320 at 0,400.
            Assert.Equal(new[] { 200, 100, 400, 200 }, Box(zones[0]));
            Assert.Equal(new[] { 0, 400, 1280, 320 }, Box(zones[1]));
            Assert.Equal("1280x720x60p", (string)project.Descendants("videoMode").Single());
            var file = zones[0].Descendants("file").Single();
            Assert.Equal("a.png", (string)file.Attribute("name"));
            // Media is copied into an Images subfolder of the export, and the project points at
            // the copy.
            Assert.Equal(Path.Combine(export, "Images", "a.png"), (string)file.Attribute("path"));
            Assert.True(File.Exists(Path.Combine(export, "Images", "b.png")));
        }

        [Fact]
        public void VideosBecomeVideoZonesWithAudioOnTheFirstAfterTheWarning()
        {
            // Empty files are enough to serve as video sources here.
            File.WriteAllText(Path.Combine(folder, "a.mp4"), "");
            File.WriteAllText(Path.Combine(folder, "b.mp4"), "");
            const string videos = "<video class='z' src='a.mp4' style='left:0;top:0;width:960px;height:540px'></video>"
                + "<video class='z' style='left:960px;top:0;width:960px;height:540px'><source src='b.mp4'></video>";
            var project = Convert(videos);

            Assert.Equal(1, converted);
            // Two videos raise a warning; with answer true the conversion goes on, and only the
            // first zone gets audio.
            Assert.NotNull(warning);
            var zones = project.Descendants("zone").ToArray();
            Assert.All(zones, z => Assert.Equal("VideoOnly", (string)z.Element("type")));
            Assert.Equal(new[] { "Multichannel Surround", "No Audio" }, zones.Select(z => (string)z.Descendants("audioMode").Single()));
            Assert.Equal(new[] { "a.mp4", "b.mp4" }, project.Descendants("videoItem").Select(v => (string)v.Element("file").Attribute("name")));
            // 960x540 at 960,0 scales to 640x360 at 640,0.
            Assert.Equal(new[] { 640, 0, 640, 360 }, Box(zones[1]));

            // Deleting the project lets the null return below show that no new one was written.
            File.Delete(Path.Combine(export, "the menu.bpf"));
            converted = 0;
            // Declining the warning stops the conversion with no project, no Converted event and
            // no error.
            answer = false;
            Assert.Null(Convert(videos));
            Assert.Equal(0, converted);
            Assert.Null(error);
        }

        [Fact]
        public void TextBecomesALiveTextZoneAfterTheImageZones()
        {
            Image("a.png", 60, 30);
            // The page's numbers read the same whatever the user's culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes 24.5 as 24,5, so reading the page's numbers with the current
            // culture would give a different font size.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            XDocument project;
            try
            {
                // The bold child comes out as its own text item, after the surrounding text with
                // the bold word taken out.
                project = Convert("<img class='z' src='a.png' style='left:0;top:0;width:600px;height:300px'>"
                    + "<p class='z' style='left:300px;top:450px;width:600px;height:150px;margin:0;font-size:24.5px;color:#f00'>Today's <b>special</b> offer</p>");
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var zones = project.Descendants("zone").ToArray();
            Assert.Equal(2, zones.Length);
            // Live text takes one full-screen zone, placed after the image zone.
            Assert.Equal(new[] { 0, 0, 1280, 720 }, Box(zones[1]));
            var items = zones[1].Descendants("textItem").ToArray();
            Assert.Equal(new[] { "Today's offer", "special" }, items.Select(t => (string)t.Descendants("text").Single()));
            // The paragraph's 600x150 at 300,450 scales to 400x100 at 200,300, while the font size
            // of 24.5 is kept unscaled.
            Assert.Equal(new[] { 200, 300, 400, 100 }, Box(items[0]));
            Assert.Equal(24.5f, (float)items[0].Descendants("fontSize").Single());
            var color = items[0].Descendants("foregroundTextColor").Single();
            // #f00 becomes opaque red: a 255, r 255, g 0, b 0.
            Assert.Equal(new[] { 255, 255, 0, 0 }, Argb(color));
        }

        [Fact]
        public void TextIsDrawnIntoTheExportedImage()
        {
            Image("a.png", 400, 200);
            Image("b.gif", 40, 20, ImageFormat.Gif);
            File.WriteAllText(Path.Combine(folder, "c.mp4"), "");
            // The empty style leaves the body unsized, so its size comes from the zones; the text
            // divs over images do not become zones.
            var project = Convert("<img class='z' src='a.png' style='left:0;top:0;width:400px;height:200px'>"
                + "<div class='z' style='left:100px;top:50px;width:200px;height:100px;background:#0000ff;color:#fff'>Sale</div>"
                + "<img class='z' src='b.gif' style='left:0;top:300px;width:400px;height:200px'>"
                + "<div class='z' style='left:100px;top:350px;width:200px;height:100px;background:#0000ff'>Sale</div>"
                + "<video class='z' src='c.mp4' style='left:500px;top:0;width:300px;height:200px'></video>"
                + "<div class='z' style='left:550px;top:50px;width:100px;height:50px'>Live</div>",
                TextConvertionType.TextToImage, "");

            Assert.Equal(1, converted);
            // Three zones, the two images and the video; no text zone is made.
            Assert.Equal(3, project.Descendants("zone").Count());
            // The empty video is copied as it is.
            Assert.Equal(0, new FileInfo(Path.Combine(export, "Images", "c.mp4")).Length);
            using (var exported = new Bitmap(Path.Combine(export, "Images", "b.gif")))
            {
                // The 400x200 box maps onto the 40x20 GIF at a tenth, so the div at 100,50 inside
                // it, 200x100, lands at 10,5 to 30,15, which holds pixel 29,14.
                Assert.Equal(new[] { 40, 20 }, new[] { exported.Width, exported.Height });
                // A GIF's colours are those of its palette: near blue where the box is, near white beside it.
                var box = exported.GetPixel(29, 14);
                Assert.True(box.B > 200 && box.R < 50 && box.G < 50, box.ToString());
                Assert.True(exported.GetPixel(5, 2).GetBrightness() > 0.9f);
            }
            using (var exported = new Bitmap(Path.Combine(export, "Images", "a.png")))
            {
                // In the full-size PNG the box covers 100 to 300 by 50 to 150, so 290,140 is pure
                // blue and 50,20 stays white.
                Assert.Equal(Color.FromArgb(255, 0, 0, 255).ToArgb(), exported.GetPixel(290, 140).ToArgb());
                Assert.Equal(Color.White.ToArgb(), exported.GetPixel(50, 20).ToArgb());
                // The blue box has no red, so a pixel with red above 128 in these rows can only
                // come from the drawn white letters.
                var letters = Enumerable.Range(100, 100).SelectMany(x => Enumerable.Range(50, 40).Select(y => exported.GetPixel(x, y)));
                Assert.Contains(letters, c => c.R > 128);
            }
            // The source image in the page folder is unchanged; only the exported copy is drawn
            // on.
            using (var original = new Bitmap(Path.Combine(folder, "a.png")))
                Assert.Equal(Color.White.ToArgb(), original.GetPixel(290, 140).ToArgb());
        }

        [Fact]
        public void BodyColourIsTheScreenColourAndAnUnsetBodySizeIsEstimatedFromTheZones()
        {
            Image("a.png", 60, 30);
            const string grid = "<img class='z' src='a.png' style='left:0;top:0;width:960px;height:540px'>"
                + "<img class='z' src='a.png' style='left:960px;top:0;width:960px;height:540px'>"
                + "<img class='z' src='a.png' style='left:0;top:540px;width:960px;height:540px'>";
            // No size in the style: the zones reach 1920x1080, so the scale is again 2/3.
            var project = Convert(grid, style: "background-color:#336699;");

            var color = project.Descendants("backgroundScreenColor").Single();
            Assert.Equal(new[] { 255, 0x33, 0x66, 0x99 }, Argb(color));
            Assert.Equal(new[] { 640, 0, 640, 360 }, Box(project.Descendants("zone").ElementAt(1)));
            Assert.Equal(new[] { 0, 360, 640, 360 }, Box(project.Descendants("zone").ElementAt(2)));

            // Without a background colour the screen colour is opaque black.
            color = Convert(grid, style: "").Descendants("backgroundScreenColor").Single();
            Assert.Equal(new[] { 255, 0, 0, 0 }, Argb(color));

            // A page without zones has nothing to estimate its body from: its text keeps its place.
            var text = Convert("<p class='z' style='left:1500px;top:900px;margin:0'>Today</p>", style: "").Descendants("textItem").Single();
            Assert.Equal(new[] { 1500, 900 }, new[] { (int)text.Element("x"), (int)text.Element("y") });
        }

        [Fact]
        public void ExportIntoThePagesFolderCopiesNothing()
        {
            Image("a.png", 60, 30);
            // Exporting into the page's own folder makes no Images folder, and the project points
            // at the original file.
            var project = Convert("<img class='z' src='a.png' style='left:0;top:0;width:600px;height:300px'>", exportFolder: folder);

            Assert.Equal(1, converted);
            Assert.False(Directory.Exists(Path.Combine(folder, "Images")));
            Assert.Equal(Path.Combine(folder, "a.png"), (string)project.Descendants("file").Single().Attribute("path"));
        }

        [Fact]
        public void BrowserBelowIE8ModeAndUnreadableDataRaiseErrors()
        {
            Image("a.png", 60, 30);
            const string image = "<img class='z' src='a.png' style='left:0;top:0;width:600px;height:300px'>";
            // Removes the emulation value so the browser falls below IE8 mode.
            RegistryManagerTests.RemoveEmulation();
            try
            {
                Assert.Null(Convert(image));
                Assert.Equal("Microsoft Internet Explorer 8 or later required.", error);
            }
            finally
            {
                // Restores the IE8 value even when the assertions fail, since later tests need it.
                RegistryManager.CheckKeys();
            }

            // The page's script replaces JSON.stringify; the conversion then fails with the
            // retrieval error, writes no project and raises no Converted event.
            Assert.Null(Convert(image + "<script>JSON.stringify = function () { return 'unreadable'; };</script>"));
            Assert.Equal("An unexpected error occurred during image retrieving", error);
            Assert.Equal(0, converted);
        }
    }
}
