using System;
using System.Collections.Generic;
using System.Linq;
using BrightAuthorZoneConverter.Entities;
using System.Windows.Forms;
using mshtml;
using System.IO;
using System.Web.Script.Serialization;
using System.Drawing;
using System.Xml.Linq;
using System.Xml;
using System.Drawing.Drawing2D;
using BrightAuthorZoneConverter.EventArgs;


namespace BrightAuthorZoneConverter
{
    /// <summary>
    /// Represents a class that performs converting a html project to a *.bpf project (BrightSign publishing project for BrightAuthor).
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Project format version attribute.
        /// </summary>
        private const string VERSION_ATTRIBUTE_VALUE = "4";
        /// <summary>
        /// BrightAuthor application version.
        /// </summary>
        private const string BA_VERSION_ATTRIBUTE_VALUE = "1.0.0.1";

        /// <summary>
        /// Occurs when convertion has completed.
        /// </summary>
        public event EventHandler Converted;
        /// <summary>
        /// Occurs when convertion fails.
        /// </summary>
        public event EventHandler<ConverterErrorEventArgs> ConvertionError;

        /// <summary>
        /// Represents a delegate to show a warning response.
        /// </summary>
        public Func<object, ConverterWarningEventArgs, bool> Warning;

        /// <summary>
        /// Internal <see cref="WebBrowser"/> control.
        /// </summary>
        private WebBrowser webBrowser = new WebBrowser();
        /// <summary>
        /// Current project's data.
        /// </summary>
        private ProjectData projectData;

        /// <summary>
        /// Initializes a new <see cref="Converter"/> instance.
        /// </summary>
        public Converter()
        {
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
        }

        /// <summary>
        /// Gets the horisontal scale factor.
        /// </summary>
        /// <param name="projData">The project data to handle.</param>
        /// <param name="bData">The body data.</param>
        /// <returns>Returns the horisontal scale factor.</returns>
        private double GetScaleX(ProjectData projData, BodyData bData)
        {
            double scale = 1.0;
            // Only a body larger than the screen is scaled down; a smaller body keeps its pixel
            // positions, so the factor never drops below 1. For a 1920-wide body on a 1280x720
            // screen the factor is 1.5. GetScreenWidth returns -1 for an unknown resolution, and
            // then the factor stays at 1.
            if (bData.Width > GetScreenWidth(projData.ScreenResolution))
            {
                scale = bData.Width / GetScreenWidth(projData.ScreenResolution);
            }
            return scale;
        }

        /// <summary>
        /// Gets the vertical scale factor.
        /// </summary>
        /// <param name="projData">The project data to handle.</param>
        /// <param name="bData">The body data.</param>
        /// <returns>Returns the vertical scale factor.</returns>
        private double GetScaleY(ProjectData projData, BodyData bData)
        {
            double scale = 1.0;
            // This follows the same rule as the horizontal factor. For a 1080-high body on a
            // 1280x720 screen the factor is 1.5, so a y of 300 becomes 200.
            if (bData.Height > GetScreenHeight(projData.ScreenResolution))
            {
                scale = bData.Height / GetScreenHeight(projData.ScreenResolution);
            }
            return scale;
        }

        /// <summary>
        /// Converts a *html file to a *.bpf file using the specified data.
        /// </summary>
        /// <param name="data">The <see cref="ProjectData"/> data to use.</param>
        public void Convert(ProjectData data)
        {
            projectData = data;
            if (string.IsNullOrEmpty(data.ExportFolder))
                data.ExportFolder = Path.GetDirectoryName(data.FilePath);
            
            // Navigation is asynchronous. The conversion continues in
            // WebBrowser_DocumentCompleted, and projectData must stay set until then.
            webBrowser.Navigate(data.FilePath);
        }

        /// <summary>
        /// Represents a <see cref="WebBrowserDocumentCompletedEventArgs"/> handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="WebBrowserDocumentCompletedEventArgs"/>
        ///  instance containing the event data.</param>
        protected void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Each frame of the page completes on its own, before the top document; only the top
            // document's completion runs the conversion.
            if (e.Url != webBrowser.Url)
                return;
            // append the page script to the loaded page
            CreateScriptSection();
            // Microsoft Internet Explorer 8 required
            var version = webBrowser.Document.InvokeScript("converter_getInternetExplorerVersion");
            float versionNumber = 0.0f;
            if (version == null)
            {
                if (this.ConvertionError != null)
                {
                    ConvertionError(this, new ConverterErrorEventArgs("Microsoft Internet Explorer 8 or later required."));
                }
                return;
            }
            // If the version text does not parse, versionNumber stays at 0, so the check below
            // rejects it.
            float.TryParse(version.ToString(), out versionNumber);
            if (versionNumber < 8.0f)
            {
                if (this.ConvertionError != null)
                {
                    ConvertionError(this, new ConverterErrorEventArgs("Microsoft Internet Explorer 8 or later required."));
                }
                return;
            }
            // Init convertion
            webBrowser.Document.InvokeScript("converter_init");
            // Get data to build *.bpf project file
            var imageJsonData = webBrowser.Document.InvokeScript("converter_getImageData");
            var textJsonData = webBrowser.Document.InvokeScript("converter_getTextData");
            var bodyJsonData = webBrowser.Document.InvokeScript("converter_getBodyData");

            var jsSerializer = new JavaScriptSerializer();
            List<ImageData> imageData = null;
            var textData = new List<TextData>();
            BodyData bData = null;

            // get image data
            try
            {
                // Negative positions are clamped to 0 before anything uses the coordinates,
                // including the body-size estimate below.
                imageData = jsSerializer.Deserialize<List<ImageData>>((string)imageJsonData);
                Normalize(imageData);
            }
            catch (Exception)
            {
                if (this.ConvertionError != null)
                {
                    ConvertionError(this, new ConverterErrorEventArgs("An unexpected error occurred during image retrieving"));
                }
                return;
            }

            // add alert for Multiple Videos Error
            if (this.Warning != null)
            {
                // The user is only asked about several video zones when a Warning handler is set.
                // Returning false from the handler stops the conversion without raising either
                // event.
                if (imageData != null && imageData.Where(d => d.IsVideoZone).Count() > 1)
                {
                    if (!Warning(this, new ConverterWarningEventArgs("The BrightAuthor project should contain only one video zone. Are you sure you want to proceed converting?")))
                    {
                        return;
                    }
                }
            }
            // get body data
            try 
            {
                // A body that fails to deserialize is left null and rebuilt from the zones below,
                // rather than ending the conversion.
                bData = jsSerializer.Deserialize<BodyData>((string)bodyJsonData);
            }
            catch(Exception)
            {
            } 
            // This block runs when any body value is missing or not positive. It fills in only the
            // missing parts, so a valid width and height that arrive with a null colour are kept
            // as they are.
            if (bData == null  
                || bData.Width <= 0 
                || bData.Height <= 0 
                || bData.BgColor == null)
            {
                if (bData == null)
                {
                    bData = new BodyData();
                }
                if (bData.Height <= 0 && imageData.Count > 0)
                {
                    // When the body height is missing, it is estimated from the zones in the
                    // leftmost column: the largest top edge plus the height of the last such zone.
                    // For zones at x=0 with Y of 0 and 300 and a last height of 200, the body
                    // height becomes 500. A page without zones keeps a height of 0, so its text
                    // is not scaled.
                    var zone = imageData.Where(dt => dt.X == imageData.Select(d => d.X).Min()).ToArray();
                    // getting height of body tag
                    bData.Height = zone.Select(d => d.Y).Max() + zone.Last().Height;
                }
                if (bData.Width <= 0 && imageData.Count > 0)
                {
                    // When the body width is missing, it is estimated the same way from the zones
                    // in the top row: the largest left edge plus the width of the last such zone.
                    // For zones at y=0 with X of 0 and 640 and a last width of 640, the body width
                    // becomes 1280.
                    var zone = imageData.Where(dt => dt.Y == imageData.Select(d => d.Y).Min()).ToArray();
                    // getting width of body tag
                    bData.Width = zone.Select(d => d.X).Max() + zone.Last().Width;
                }
                // exclude the black bg because it is equal "0" like transperent
                if (string.Equals(bData.BgColor.Name, "0"))
                    bData.BgColor = Color.Black;
            }

            // get text data
            try
            {
                var jsTextData = jsSerializer.Deserialize<List<JsTextData>>((string)textJsonData);
                foreach (var t in jsTextData)
                {
                    // ignore the empty differences
                    if (!string.IsNullOrEmpty(t.Text.Trim()))
                    {
                        // The body data has to be complete before this call, because the text
                        // conversion receives it.
                        textData.Add(JsTextData.GetTextData(t, projectData, bData));
                    }
                }
                Normalize(textData);
            }
            catch (Exception)
            {
                if (this.ConvertionError != null)
                {
                    ConvertionError(this, new ConverterErrorEventArgs("An unexpected error occurred during text retrieving"));
                }
                return;
            }

            if (imageData != null)
            {
                // build project 
                SaveFile(imageData, BuildBrightAutorProject(projectData, bData, imageData, textData));
                // composite text into image
                if (textData.Count > 0 && projectData.TextConvertionType == Enums.TextConvertionType.TextToImage)
                {
                    CompositeTextIntoImage(projectData, bData, imageData, textData);
                }
            }

            // raise complete event
            if (Converted != null)
                Converted(this, new System.EventArgs());
        }
        /// <summary>
        /// Normalizes a <see cref="TextData"/> list items.
        /// </summary>
        /// <param name="textData">The <see cref="TextData"/> list to normalize.</param>
        private void Normalize(List<TextData> textData)
        {
            // Only the top-left corner is clamped. The width and height are left unchanged, so a
            // box that began off-screen keeps its full size.
            foreach (var data in textData)
            {
                data.X = data.X < 0 ? 0 : data.X;
                data.Y = data.Y < 0 ? 0 : data.Y;
            }
        }
        /// <summary>
        /// Normalizes a <see cref="ImageData"/> list items.
        /// </summary>
        /// <param name="imageData">The <see cref="ImageData"/> list to normalize.</param>
        private void Normalize(List<ImageData> imageData)
        {
            foreach (var data in imageData)
            {
                data.X = data.X < 0 ? 0 : data.X;
                data.Y = data.Y < 0 ? 0 : data.Y;
            }
        }

        /// <summary>
        /// Appends the embedded page script to the head of the <see cref="System.Windows.Forms.WebBrowser"/> document.
        /// </summary>
        private void CreateScriptSection()
        {
            // The document must have a head element. The script is added to the loaded page so it
            // can read the page's layout.
            HtmlElement head = webBrowser.Document.GetElementsByTagName("head")[0];
            HtmlElement scriptEl = webBrowser.Document.CreateElement("script");
            IHTMLScriptElement element = (IHTMLScriptElement)scriptEl.DomElement;
            Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BrightAuthorZoneConverter.Resources.scripts.js");
            using (StreamReader sr = new StreamReader(stream))
            {
                element.text = sr.ReadToEnd();
            }
            head.AppendChild(scriptEl);
        }

        /// <summary>
        /// Saves a *.bpf file and all used images.
        /// </summary>
        /// <param name="data">The <see cref="ImageData"/> items to reflect in project.</param>
        /// <param name="stream">The <see cref="Stream"/> that points to *.bpf file data to save.</param>
        private void SaveFile(List<ImageData> data, MemoryStream stream)
        {
            if (stream == null) return;

            // The project file takes its name from the loaded page's file name, with the .bpf
            // extension, in the export folder. FileMode.Create overwrites an existing file with
            // that name.
            string filePath = Path.Combine(projectData.ExportFolder, Path.GetFileNameWithoutExtension(webBrowser.Url.LocalPath) + ".bpf");
            Stream writeStream = File.Open(filePath, FileMode.Create);
            try
            {
                int len;
                byte[] buffer = new byte[8 * 1024];
                while ((len = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writeStream.Write(buffer, 0, len);
                }
            }
            catch(Exception)
            {
                if (this.ConvertionError != null)
                {
                    ConvertionError(this, new ConverterErrorEventArgs("An unexpected error occurred during saving *.bpf file"));
                }
                return;
            }
            finally
            {
                writeStream.Dispose();
            }
            // When the export folder is the source folder, the media already sits where the
            // project points, so nothing is copied.
            if (string.Equals(Path.GetDirectoryName(projectData.FilePath), projectData.ExportFolder))
            {
                return;
            }
            foreach (var img in data)
            {
                // Any existing copy is deleted first, because File.Copy does not overwrite. Two
                // images with the same file name from different folders end up on the same target,
                // and the last one wins.
                if (File.Exists(GetExportedFilePath(img)))
                {
                    File.Delete(GetExportedFilePath(img));
                }
                File.Copy(img.Src.LocalPath, GetExportedFilePath(img));
            }
        }

        /// <summary>
        /// Gets a path for an exported file.
        /// </summary>
        /// <param name="imgData">The <see cref="ImageData"/> instance that represents a file to export.</param>
        /// <returns>Returns a path for an exported file.</returns>
        private string GetExportedFilePath(ImageData imgData)
        {
            // Files go into an Images subfolder only when exporting somewhere else. Otherwise the
            // original path is returned, so composited text is written straight onto the source
            // image.
            if (!string.Equals(Path.GetDirectoryName(projectData.FilePath), projectData.ExportFolder))
            {
                string folder = Path.Combine(projectData.ExportFolder, "Images");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return Path.Combine(folder, Path.GetFileName(imgData.Src.LocalPath));
            }
            return imgData.Src.LocalPath;
        }

        /// <summary>
        /// Composites a text into an images coresponding to zone ration.
        /// </summary>
        /// <param name="projData">The project data.</param>
        /// <param name="bData">The body data.</param>
        /// <param name="imageData">The image data.</param>
        /// <param name="textData">The text data.</param>
        private void CompositeTextIntoImage(ProjectData projData, BodyData bData, List<ImageData> imageData, List<TextData> textData)
        {
            // Every text box that overlaps an image zone is drawn into that zone's image, one text
            // box at a time, so each pass draws on the output of the one before. A video is no image.
            foreach (var img in imageData.Where(d => !d.IsVideoZone))
            {
                Rectangle zone = new Rectangle(img.X, img.Y, img.Width, img.Height);
                foreach (var txt in textData)
                {
                    var region = new Rectangle(txt.X, txt.Y, txt.Width, txt.Height);
                    if (zone.IntersectsWith(region))
                    {
                        string path = GetExportedFilePath(img);
                        // The image is loaded from a temporary copy, because Bitmap keeps its
                        // source file locked and the result has to be saved back over the original
                        // path. Path.GetExtension already includes the dot, so the name ends with
                        // two dots.
                        var tmpFileName = string.Format("{0}tmpConversion.{1}", Path.GetTempPath(), Path.GetExtension(img.Src.AbsolutePath));
                        // The text position is made relative to the zone in page pixels; the
                        // drawing is scaled from the zone's size, where it has one, to the image's
                        // own pixel size.
                        var x = txt.X - zone.X;
                        var y = txt.Y - zone.Y;
                        // to prevent: tmpConversion <path> is already being used by another process
                        if (File.Exists(tmpFileName))
                            File.Delete(tmpFileName);

                        File.Copy(path, tmpFileName);
                        // apply a text to bitmap
                        // A palette image cannot be drawn into, so the text goes onto a full-colour
                        // copy, which is saved in the image's own format.
                        using (Bitmap source = new Bitmap(tmpFileName))
                        using (Bitmap copy = new Bitmap(source))
                        using (Graphics g = Graphics.FromImage(copy))
                        {
                            if (zone.Width > 0 && zone.Height > 0)
                                g.ScaleTransform((float)copy.Width / zone.Width, (float)copy.Height / zone.Height);
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            // fill the background region by a text region
                            if (txt.BackgroundColor != Color.Transparent)
                            {
                                using (var background = new SolidBrush(txt.BackgroundColor))
                                    g.FillRectangle(background, new Rectangle(x, y, txt.Width, txt.Height));
                            }
                            // draw text on found region
                            using (var foreground = new SolidBrush(txt.Color))
                                g.DrawString(txt.Text, txt.Font, foreground, new Point(x, y));

                            copy.Save(path, source.RawFormat);
                        }
                        // to prevent: tmpConversion <path> is already being used by another process
                        File.Delete(tmpFileName);
                    }
                }
            }
        }
      
        /// <summary>
        /// Builds a *.bpf project data using the specified parameters.
        /// </summary>
        /// <param name="projData">The <see cref="ProjectData"/> data to use.</param>
        /// <param name="bData">The <see cref="BodyData"/> data to use.</param>
        /// <param name="data">The <see cref="ImageData"/> collection to use.</param>
        /// <param name="textData">The <see cref="TextData"/> collection to use.</param>
        /// <returns>Returns a <see cref="MemoryStream"/> that points to a data of brightsign project file.</returns>
        private MemoryStream BuildBrightAutorProject(ProjectData projData, BodyData bData, List<ImageData> data, List<TextData> textData)
        {
            // create xml project data
            XDocument document = new XDocument(
                new XElement("BrightAuthor",
                    new XAttribute("version", VERSION_ATTRIBUTE_VALUE),
                    new XAttribute("BrightAuthorVersion", BA_VERSION_ATTRIBUTE_VALUE),
                    new XAttribute("type", "project")));
            // An XDocument built with a root element always has a Root, so this null check does
            // not stop the build.
            if (document.Root == null)
            {
                return null;
            }
            // Add meta
            XElement meta = new XElement("meta");
            meta.Add(new XElement("name", projectData.Name));
            meta.Add(new XElement("model", projectData.DeviceModel.ToString()));
            meta.Add(new XElement("videoMode", projectData.ScreenResolution));
            meta.Add(new XElement("monitorOrientation", projectData.MonitorOrientation.ToString()));
            meta.Add(new XElement("videoConnector", projectData.VideoConnector.ToString()));
            meta.Add(new XElement("backgroundScreenColor",
                new XAttribute("a", 255),
                new XAttribute("r", bData.BgColor.R),
                new XAttribute("g", bData.BgColor.G),
                new XAttribute("b", bData.BgColor.B)));
            // default attribute's values here...
            meta.Add(new XElement("rssDownloadSpec",
                new XAttribute("type", "periodic"),
                new XAttribute("value", "86400")));
            meta.Add(new XElement("monitorOverscan", "noOverscan"));
            meta.Add(new XElement("gpio0", "input"));
            meta.Add(new XElement("gpio1", "input"));
            meta.Add(new XElement("gpio2", "input"));
            meta.Add(new XElement("gpio3", "input"));
            meta.Add(new XElement("gpio4", "input"));
            meta.Add(new XElement("gpio5", "input"));
            meta.Add(new XElement("gpio6", "input"));
            meta.Add(new XElement("gpio7", "input"));
            meta.Add(new XElement("BP900AConfigureAutomatically", "True"));
            meta.Add(new XElement("BP900BConfigureAutomatically", "True"));
            meta.Add(new XElement("BP900CConfigureAutomatically", "True"));
            meta.Add(new XElement("BP200AConfigureAutomatically", "True"));
            meta.Add(new XElement("BP200BConfigureAutomatically", "True"));
            meta.Add(new XElement("BP200CConfigureAutomatically", "True"));
            meta.Add(new XElement("BP900AConfiguration", 0));
            meta.Add(new XElement("BP900BConfiguration", 0));
            meta.Add(new XElement("BP900CConfiguration", 0));
            meta.Add(new XElement("BP200AConfiguration", 0));
            meta.Add(new XElement("BP200BConfiguration", 0));
            meta.Add(new XElement("BP200CConfiguration", 0));
            meta.Add(new XElement("SerialPortConfiguration",
                new XElement("port", 0),
                new XElement("baudRate", 115200),
                new XElement("dataBits", 8),
                new XElement("parity", "N"),
                new XElement("stopBits", 1),
                new XElement("protocol", "ASCII"),
                new XElement("sendEol", "CR"),
                new XElement("receiveEol", "CR"),
                new XElement("invertSignals", "False"),
                new XElement("connectedDevice", "None")));
            meta.Add(new XElement("SerialPortConfiguration",
                new XElement("port", 1),
                new XElement("baudRate", 115200),
                new XElement("dataBits", 8),
                new XElement("parity", "N"),
                new XElement("stopBits", 1),
                new XElement("protocol", "ASCII"),
                new XElement("sendEol", "CR"),
                new XElement("receiveEol", "CR"),
                new XElement("invertSignals", "False"),
                new XElement("connectedDevice", "None")));
            meta.Add(new XElement("SerialPortConfiguration",
                new XElement("port", 2),
                new XElement("baudRate", 115200),
                new XElement("dataBits", 8),
                new XElement("parity", "N"),
                new XElement("stopBits", 1),
                new XElement("protocol", "ASCII"),
                new XElement("sendEol", "CR"),
                new XElement("receiveEol", "CR"),
                new XElement("invertSignals", "False"),
                new XElement("connectedDevice", "None")));
            meta.Add(new XElement("SerialPortConfiguration",
                new XElement("port", 3),
                new XElement("baudRate", 115200),
                new XElement("dataBits", 8),
                new XElement("parity", "N"),
                new XElement("stopBits", 1),
                new XElement("protocol", "ASCII"),
                new XElement("sendEol", "CR"),
                new XElement("receiveEol", "CR"),
                new XElement("invertSignals", "False"),
                new XElement("connectedDevice", "None")));
            meta.Add(new XElement("SerialPortConfiguration",
                new XElement("port", 4),
                new XElement("baudRate", 115200),
                new XElement("dataBits", 8),
                new XElement("parity", "N"),
                new XElement("stopBits", 1),
                new XElement("protocol", "ASCII"),
                new XElement("sendEol", "CR"),
                new XElement("receiveEol", "CR"),
                new XElement("invertSignals", "False"),
                new XElement("connectedDevice", "None")));
            meta.Add(new XElement("SerialPortConfiguration",
                new XElement("port", 5),
                new XElement("baudRate", 115200),
                new XElement("dataBits", 8),
                new XElement("parity", "N"),
                new XElement("stopBits", 1),
                new XElement("protocol", "ASCII"),
                new XElement("sendEol", "CR"),
                new XElement("receiveEol", "CR"),
                new XElement("invertSignals", "False"),
                new XElement("connectedDevice", "None")));
            meta.Add(new XElement("udpDestinationAddressType", "IPAddress"));
            meta.Add(new XElement("udpDestinationAddress", "255.255.255.255"));
            meta.Add(new XElement("udpDestinationPort", 5000));
            meta.Add(new XElement("udpReceiverPort", 5000));
            meta.Add(new XElement("flipCoordinates", "false"));
            meta.Add(new XElement("touchCursorDisplayMode", "auto"));
            meta.Add(new XElement("language", projData.Language.ToString()));
            meta.Add(new XElement("languageKey", GetLanguageKey(projData.Language)));
            meta.Add(new XElement("audio1MinVolume", "0"));
            meta.Add(new XElement("audio1MaxVolume", "100"));
            meta.Add(new XElement("audio2MinVolume", "0"));
            meta.Add(new XElement("audio2MaxVolume", "100"));
            meta.Add(new XElement("audio3MinVolume", "0"));
            meta.Add(new XElement("audio3MaxVolume", "100"));
            meta.Add(new XElement("usbMinVolume", "0"));
            meta.Add(new XElement("usbMaxVolume", "100"));
            meta.Add(new XElement("hdmiMinVolume", "0"));
            meta.Add(new XElement("hdmiMaxVolume", "100"));
            meta.Add(new XElement("inactivityTimeout", "False"));
            meta.Add(new XElement("inactivityTime", "30"));
            meta.Add(new XElement("autoCreateMediaCounterVariables", "False"));
            meta.Add(new XElement("networkedVariablesUpdateInterval", "300"));
            // Add zones
            document.Root.Add(meta);
            XElement zones = new XElement("zones");
            int counter = 0;
            // Only the first video zone gets multichannel audio. The flag is set after that zone
            // is written, so every later video zone is written with "No Audio".
            bool existsAudio = false;
            foreach (var img in data)
            {
                // The counter starts at 1 and serves as both the zone id and the playlist number.
                // The text zone continues the same sequence after the image zones.
                counter++;
                var zone = new XElement("zone");
                zone.Add(new XElement("name", string.Format("Zone_{0}", img.Id)));
                zone.Add(new XElement("x", GetZoneX(img, projectData, bData)));
                zone.Add(new XElement("y", GetZoneY(img, projectData, bData)));
                zone.Add(new XElement("width", GetZoneWidth(img, projectData, bData)));
                zone.Add(new XElement("height", GetZoneHeight(img, projectData, bData)));
                var playlist = new XElement("playlist");
                if (img.IsVideoZone)
                {
                    zone.Add(new XElement("type", "VideoOnly"));
                    // The element order inside a zone follows the project file's layout, so the
                    // order of these Add calls should be kept.
                    zone.Add(new XElement("id", counter));
                    zone.Add(new XElement("zoomValue", 1));
                    zone.Add(new XElement("horizontalOffset", 0));
                    zone.Add(new XElement("verticalOffset", 0));
                    zone.Add(new XElement("zoneSpecificParameters",
                      new XElement("viewMode", "Scale to fill"),
                      new XElement("audioOutput", "Analog Audio"),
                      new XElement("audioMode", existsAudio ? "No Audio" : "Multichannel Surround"),
                      new XElement("audioMapping", "Audio-1"),
                      new XElement("videoVolume", "100"),
                      new XElement("audioVolume", "100"),
                      new XElement("liveVideoInput", "S-Video"),
                      new XElement("liveVideoStandard", "PAL-D/K"),
                      new XElement("brightness", "128"),
                      new XElement("contrast", "64"),
                      new XElement("saturation", "64"),
                      new XElement("hue", "0")));
                    playlist.Add(new XElement("name", string.Format("Playlist {0}", counter)));
                    playlist.Add(new XElement("type", "non-interactive"));
                    playlist.Add(new XElement("videoItem",
                        new XElement("file",
                            new XAttribute("name", Path.GetFileName(img.Src.LocalPath)),
                            new XAttribute("path", GetExportedFilePath(img))),
                        new XElement("fileIsLocal", "True"),
                        new XElement("volume", 100),
                        new XElement("videoDisplayMode", "2D")));
                    existsAudio = true;
                }
                else
                {
                    zone.Add(new XElement("type", "Images"));
                    zone.Add(new XElement("id", counter));
                    zone.Add(new XElement("zoomValue", 1.0));
                    zone.Add(new XElement("horizontalOffset", 0));
                    zone.Add(new XElement("verticalOffset", 0));
                    zone.Add(new XElement("zoneSpecificParameters",
                        new XElement("imageMode", "Scale to Fit")));
                    playlist.Add(new XElement("name", string.Format("Playlist {0}", counter)));
                    playlist.Add(new XElement("type", "non-interactive"));
                    playlist.Add(new XElement("imageItem",
                        new XElement("file",
                            new XAttribute("name", Path.GetFileName(img.Src.LocalPath)),
                            new XAttribute("path", GetExportedFilePath(img))),
                        new XElement("fileIsLocal", "True"),
                        new XElement("slideDelayInterval", 3),
                        new XElement("slideTransition", "No effect")));
                }
                var states = new XElement("states", new XElement("initialState"));
                playlist.Add(states);
                zone.Add(playlist);
                zones.Add(zone);
            }
            // add zone for text if it's needed
            if (textData.Count > 0 && projectData.TextConvertionType == Enums.TextConvertionType.TextToFullScreenLiveText)
            {
                counter++;
                var zone = new XElement("zone");
                zone.Add(new XElement("name", string.Format("Text_Zone_{0}", counter)));
                zone.Add(new XElement("x", 0));
                zone.Add(new XElement("y", 0));
                zone.Add(new XElement("width", GetScreenWidth(projData.ScreenResolution)));
                zone.Add(new XElement("height", GetScreenHeight(projData.ScreenResolution)));
                zone.Add(new XElement("type", "Images"));
                zone.Add(new XElement("id", counter));
                zone.Add(new XElement("zoomValue", 1.0));
                zone.Add(new XElement("horizontalOffset", 0));
                zone.Add(new XElement("verticalOffset", 0));
                zone.Add(new XElement("zoneSpecificParameters",
                        new XElement("imageMode", "Scale to Fit")));
                var playlist = new XElement("playlist");
                playlist.Add(new XElement("name", string.Format("Playlist {0}", counter)));
                playlist.Add(new XElement("type", "interactive"));
                var states = new XElement("states", new XElement("initialState", "TextData"));
                var state = new XElement("state",
                        new XElement("name", "TextData"),
                        new XElement("x", 0),
                        new XElement("y", 0),
                        new XElement("width", 116),//magic stuff because it's not effect
                        new XElement("height", 99),//magic stuff because it's not effect
                        new XElement("id", 0));
                var liveTextItem = new XElement("liveTextItem", new XElement("stateName", "TextData"));
                foreach (var t in textData)
                {
                    var textItem = new XElement("textItem",
                        new XElement("x", (int) Math.Round(t.X / GetScaleX(projData, bData))),
                        new XElement("y", (int) Math.Round(t.Y / GetScaleY(projData, bData))),
                        new XElement("width", (int) Math.Round(t.Width / GetScaleX(projData, bData))),
                        new XElement("height", (int) Math.Round(t.Height / GetScaleY(projData, bData))),
                        new XElement("textItemConstant", new XElement("text", t.Text)),
                        new XElement("textWidget",
                            new XElement("numberOfLines", 1),
                            new XElement("delay", 5),
                            new XElement("rotation", 0),
                            new XElement("alignment", "left"),
                            new XElement("scrollingMethod", t.Font.Size == float.MaxValue ? 1 : 2)),
                        new XElement("widget",
                            new XElement("foregroundTextColor", 
                                new XAttribute("a", t.Color.A),
                                new XAttribute("r", t.Color.R), 
                                new XAttribute("g", t.Color.G), 
                                new XAttribute("b", t.Color.B)),
                            new XElement("backgroundTextColor",
                                new XAttribute("a", t.BackgroundColor.A),
                                new XAttribute("r", t.BackgroundColor.R),
                                new XAttribute("g", t.BackgroundColor.G),
                                new XAttribute("b", t.BackgroundColor.B)),
                            new XElement("font", "System"),
                            new XElement("fontSize", t.Font.Size == float.MaxValue ? 0f : t.Font.Size)),
                        new XElement("backgroundColorSpecified", t.BackgroundColor == Color.Transparent ? "False" : "True"));
                    liveTextItem.Add(textItem);
                }
                state.Add(liveTextItem);
                states.Add(state);
                playlist.Add(states);
                zone.Add(playlist);
                zones.Add(zone);
            }
            document.Root.Add(zones);
            // convert document to stream
            MemoryStream stream = new MemoryStream();
            var writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            // The stream is rewound before the writer is disposed, so the caller reads it from the
            // start. Disposing the writer does not close the MemoryStream here, because
            // XmlWriter.Create does not close a stream it was given.
            using (var writer = XmlWriter.Create(stream, writerSettings))
            {
                document.WriteTo(writer);
                writer.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }
        }

        /// <summary>
        /// Gets a key for a specified language.
        /// </summary>
        /// <param name="value">The <see cref="Language"/> value.</param>
        /// <returns>Returns a language key.</returns>
        private string GetLanguageKey(Enums.Language value)
        {
            // An enum value that has no case returns an empty key.
            string key = string.Empty;
            switch (value)
            {
                case Enums.Language.Unknown:
                    key = "Unknown";
                    break;
                case Enums.Language.English:
                    key = "eng";
                    break;
                case Enums.Language.French:
                    key = "fre";
                    break;
                case Enums.Language.Italian:
                    key = "ita";
                    break;
                case Enums.Language.German:
                    key = "ger";
                    break;
                case Enums.Language.Spanish:
                    key = "spa";
                    break;
                case Enums.Language.Swedish:
                    key = "swe";
                    break;
            }
            return key;
        }

        /// <summary>
        /// Gets the x-coordinate of zone, normalized according to body side.
        /// </summary>
        /// <param name="data">The <see cref="ImageData"/> to handle.</param>
        /// <param name="projectData">The project's datat.</param>
        /// <param name="bData">The body data.</param>
        /// <returns>Returns the x-coordinate of zone, normalized according to body side.</returns>
        private static int GetZoneX(ImageData data, ProjectData projectData, BodyData bData)
        {
            // This must use the same rule as GetScaleX, or image zones and text items end up out
            // of line with each other. For a 1920-wide body on a 1280 screen, k is 1.5 and x=960
            // becomes 640.
            if (bData.Width > GetScreenWidth(projectData.ScreenResolution))
            {
                double k = bData.Width / GetScreenWidth(projectData.ScreenResolution);
                return (int)Math.Round(data.X / k);
            }
            return data.X;
        }

        /// <summary>
        /// Gets the y-coordinate of zone, normalized according to body side.
        /// </summary>
        /// <param name="data">The <see cref="ImageData"/> to handle.</param>
        /// <param name="projectData">The project's datat.</param>
        /// <param name="bData">The body data.</param>
        /// <returns>Returns the y-coordinate of zone, normalized according to body side.</returns>
        private static int GetZoneY(ImageData data, ProjectData projectData, BodyData bData)
        {
            // This uses the same vertical rule as GetScaleY. Rounding happens per value, so y and
            // height can each be off by one pixel from the scaled bottom edge.
            if (bData.Height > GetScreenHeight(projectData.ScreenResolution))
            {
                double k = bData.Height / GetScreenHeight(projectData.ScreenResolution);
                return (int)Math.Round(data.Y / k);
            }
            return data.Y;
        }

        /// <summary>
        /// Gets the width of zone, normalized according to body side.
        /// </summary>
        /// <param name="data">The <see cref="ImageData"/> to handle.</param>
        /// <param name="projectData">The project's datat.</param>
        /// <param name="bData">The body data.</param>
        /// <returns>Returns the width of zone, normalized according to body side.</returns>
        private static int GetZoneWidth(ImageData data, ProjectData projectData, BodyData bData)
        {
            // The width is divided by the same k as x, so the zones stay in proportion to each
            // other on the screen.
            if (bData.Width > GetScreenWidth(projectData.ScreenResolution))
            {
                double k = bData.Width / GetScreenWidth(projectData.ScreenResolution);
                return (int)Math.Round(data.Width / k);
            }
            return data.Width;
        }

        /// <summary>
        /// Gets the height of zone, normalized according to body side.
        /// </summary>
        /// <param name="data">The <see cref="ImageData"/> to handle.</param>
        /// <param name="projectData">The project's datat.</param>
        /// <param name="bData">The body data.</param>
        /// <returns>Returns the height of zone, normalized according to body side.</returns>
        private static int GetZoneHeight(ImageData data, ProjectData projectData, BodyData bData)
        {
            // The height is divided by the same k as y.
            if (bData.Height > GetScreenHeight(projectData.ScreenResolution))
            {
                double k = bData.Height / GetScreenHeight(projectData.ScreenResolution);
                return (int)Math.Round(data.Height / k);
            }
            return data.Height;
        }
  
        /// <summary>
        /// Gets the width of the screen using <see cref="string"/> representation of resolution.
        /// </summary>
        /// <param name="screenResolution">A <see cref="string"/> representation of screen resolution.</param>
        /// <returns>Returns the width of the screen.</returns>
        private static float GetScreenWidth(string screenResolution)
        {
            // A broadcast standard name has no "WxH" form, so it is first mapped to its frame
            // size. Any other value is parsed as "WxH", for example "1280x720" gives 1280. A
            // string that does not parse gives -1. A null value throws at Split.
            switch (screenResolution)
            {
                case "NTSC-M":
                case "NTSC-COMPONENT":
                case "NTSC-M-JPN":
                    screenResolution = "720x480";
                    break;
                case "PAL-I":
                case "PAL-BG":
                case "PAL-N":
                case "PAL-NC":
                case "PAL-M":
                case "PAL-COMPONENT":
                    screenResolution = "720x576";
                    break;
            }

            var sizes = screenResolution.Split('x');
            int width;
            if (sizes.Length > 1 && int.TryParse(sizes[0], out width))
            {
                return width;
            }
            return -1;
        }

        /// <summary>
        /// Gets the height of the screen using <see cref="string"/> representation of resolution.
        /// </summary>
        /// <param name="screenResolution">A <see cref="string"/> representation of screen resolution.</param>
        /// <returns>Returns the height of the screen.</returns>
        private static float GetScreenHeight(string screenResolution)
        {
            // This mapping must match GetScreenWidth. For "1280x720" it returns 720, and for an
            // unparsable string it returns -1.
            switch (screenResolution)
            {
                case "NTSC-M":
                case "NTSC-COMPONENT":
                case "NTSC-M-JPN":
                    screenResolution = "720x480";
                    break;
                case "PAL-I":
                case "PAL-BG":
                case "PAL-N":
                case "PAL-NC":
                case "PAL-M":
                case "PAL-COMPONENT":
                    screenResolution = "720x576";
                    break;
            }

            var sizes = screenResolution.Split('x');
            int height;
            if (sizes.Length > 1 && int.TryParse(sizes[1], out height))
            {
                return height;
            }
            return -1;
        }
        /// <summary>
        /// Represents a js text instance.
        /// </summary>
        protected class JsTextData
        {
            /// <summary>
            /// Gets or sets the text.
            /// </summary>
            public string Text { get; set; }

            /// <summary>
            /// Gets or sets the font style.
            /// </summary>
            public string FontStyle { get; set; }

            /// <summary>
            /// Gets or sets the font variant.
            /// </summary>
            public string FontVariant { get; set; }

            /// <summary>
            /// Gets or sets the font weight.
            /// </summary>
            public string FontWeight { get; set; }

            /// <summary>
            /// Gets or sets the size of the font.
            /// </summary>
            public string FontSize { get; set; }

            /// <summary>
            /// Gets or sets the line height.
            /// </summary>
            public string LineHeight { get; set; }

            /// <summary>
            /// Gets or sets the font family.
            /// </summary>
            public string FontFamily { get; set; }

            /// <summary>
            /// Gets or sets the text color.
            /// </summary>
            public Color Color { get; set; }

            /// <summary>
            /// Gets or sets the background color.
            /// </summary>
            public Color BackgroundColor { get; set; }

            /// <summary>
            /// Gets or sets the opacity.
            /// </summary>
            public string Opacity { get; set; }
            /// <summary>
            /// Gets or sets the x-coordinate that represents the left-upper corner position of a text rectangle.
            /// </summary>
            public int X { get; set; }
            /// <summary>
            /// Gets or sets the y-coordinate that represents the left-upper corner position of a text rectangle.
            /// </summary>
            public int Y { get; set; }
            /// <summary>
            /// Gets or sets the width of a text rectangle.
            /// </summary>
            public int Width { get; set; }
            /// <summary>
            /// Gets or sets the height of a text rectangle.
            /// </summary>
            public int Height { get; set; }
            /// <summary>
            /// Gets a <see cref="TextData"/> intance using the specified parameters.
            /// </summary>
            /// <param name="jsText">The <see cref="JsTextData"/> to handle.</param>
            /// <param name="projData">The project's data.</param>
            /// <returns>Returns a <see cref="TextData"/> intance.</returns>
            internal static TextData GetTextData(JsTextData jsText, ProjectData projData, BodyData bData)
            {
                var value = new TextData();
                value.Text = jsText.Text;

                // Only the first family in the CSS list is used, with surrounding spaces and any
                // quotes kept. An empty family falls back to "System".
                var fFamily = string.IsNullOrEmpty(jsText.FontFamily) ? "System" : jsText.FontFamily.Split(',')[0].Trim();
                float fSize;
                // A numeric size has its "px" unit removed and is taken as pixels, written as CSS
                // writes numbers whatever the user's culture. Keywords are mapped to fixed pixel
                // sizes. Anything else, such as "em" or "%", becomes float.MaxValue, which later
                // marks the size as unknown. A null FontSize throws.
                if (!float.TryParse(jsText.FontSize.Replace("px", ""), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fSize))
                {
                    switch (jsText.FontSize.ToLower())
                    {
                        case "xx-small":
                            fSize = 8f;
                            break;
                        case "x-small":
                            fSize = 10f;
                            break;
                        case "small":
                            fSize = 14f;
                            break;
                        case "medium":
                            fSize = 16f;
                            break;
                        case "large":
                            fSize = 18f;
                            break;
                        case "x-large":
                            fSize = 22f;
                            break;
                        case "xx-large":
                            fSize = 32;
                            break;
                        case "smaller":
                            fSize = 8;
                            break;
                        case "larger":
                            fSize = 14;
                            break;
                        default:
                            fSize = float.MaxValue;
                            break;
                    }
                }
                FontStyle fStyle;
                // When the value is not a System.Drawing.FontStyle name, it is mapped from CSS.
                // Bold is only checked when the style is neither normal nor italic, so "normal"
                // with weight "bold" stays Regular. Every numeric weight, including "100", counts
                // as bold.
                if (!Enum.TryParse<FontStyle>(jsText.FontStyle, out fStyle))
                {
                    switch (jsText.FontStyle.ToLower())
                    {
                        case "normal":
                            fStyle = System.Drawing.FontStyle.Regular;
                            break;
                        case "italic":
                        case "oblique":
                            fStyle = System.Drawing.FontStyle.Italic;
                            break;
                        default:
                            switch (jsText.FontWeight.ToLower())
                            {
                                case "bold":
                                case "bolder":
                                case "100":
                                case "200":
                                case "300":
                                case "400":
                                case "500":
                                case "600":
                                case "700":
                                case "800":
                                case "900":
                                        fStyle = System.Drawing.FontStyle.Bold;
                                        break;
                                default:
                                    fStyle = System.Drawing.FontStyle.Regular;
                                    break;
                            };
                            break;
                    }
                }
                // The font is sized in pixels so it matches the CSS pixel sizes. A float.MaxValue
                // size may be rejected by the Font constructor, and that ends up as a text
                // retrieval error.
                value.Font = new Font(fFamily, fSize, fStyle, GraphicsUnit.Pixel);
                // letting object to convert color by name to a Color object internally
                value.Color = string.Equals(jsText.Color.Name, "0") ? System.Drawing.Color.Transparent : System.Drawing.Color.FromArgb(255, jsText.Color);
                value.BackgroundColor = string.Equals(jsText.BackgroundColor.Name, "0") ? System.Drawing.Color.Transparent : jsText.BackgroundColor;
                value.X = jsText.X;
                value.Y = jsText.Y;
                value.Width = jsText.Width;
                value.Height = jsText.Height;
                return value;
            }
        }
    }
}
