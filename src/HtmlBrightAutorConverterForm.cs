/*
 * A dialog that collects conversion options for an HTML or XML file and passes them to Converter.
 * On load it asks for the source file and closes if none is chosen. The option lists cascade: the
 * device model decides which connectors and orientations are listed, and the device plus connector
 * decide which resolutions are listed. Convert asks for an export folder, copies the current list
 * selections into a ProjectData and calls Converter.Convert. While that runs the controls are
 * disabled; the converter's Converted, ConvertionError and Warning events show messages and
 * re-enable them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BrightAuthorZoneConverter.Enums;
using Language = BrightAuthorZoneConverter.Enums.Language;

namespace BrightAuthorZoneConverter
{
    public class HtmlBrightAutorConverterForm : Form
    {
		/// <summary>
		/// Owns the BindingSources created in InitializeComponent, so Dispose releases them
		/// together.
		/// </summary>
		private IContainer components;
		private Button ButtonConvert;
		private ComboBox comboBoxDeviceModel;
		private BindingSource DeviceModelDataSource;
		private ComboBox comboBoxConnectorType;
		private BindingSource ConnectorTypeDataSource;
		private ComboBox comboBoxScreenResolution;
		private BindingSource ScreenResolutionDataSource;
		private Label labelDeviceModel;
		private Label labelConnectorType;
		private Label labelScreenResolution;
		private ComboBox comboBoxMonitorOrientation;
		private Label labelMonitorOrientation;
		private BindingSource MonitorOrientationDataSource;
		private ComboBox comboBoxLanguage;
		private BindingSource LanguageDataSource;
		private Label labelLanguage;
		private GroupBox GroupBoxOptions;
		private Button ButtonCancel;
		private ComboBox comboBoxTextConvertionType;
		private BindingSource DataSourceTextConvertionType;

		/// <summary>
		/// Created once in the constructor; its three events are subscribed there and stay attached
		/// for the life of the form.
		/// </summary>
		private Converter converter;
		/// <summary>
		/// Set by the file dialog on load; ButtonConvert_Click checks that it still exists before
		/// use.
		/// </summary>
		private string filePath;
		/// <summary>
		/// Replaced on each Convert click; if the folder dialog is cancelled, the click returns
		/// before this value is read.
		/// </summary>
		private string exportingPath;

        /// <summary>
        /// InitializeComponent must run first because every field used below is created there.
        /// </summary>
        public HtmlBrightAutorConverterForm()
        {
            InitializeComponent();
            converter = new Converter();
            converter.Converted += Converter_Converted;
            converter.ConvertionError += Converter_ConvertionError;
            converter.Warning += Converter_Warning;

			// The handler is attached before the list is assigned, so the assignment makes HD120
			// current and the handler fills the connector and orientation lists for it.
			DeviceModelDataSource.CurrentChanged += DeviceModelDataSource_CurrentChanged;
			DeviceModelDataSource.DataSource = new[]
												{
													DeviceModel.HD120, DeviceModel.HD220, DeviceModel.HD1020, DeviceModel.XD230, DeviceModel.XD1030, DeviceModel.XD1230, DeviceModel.HD110, DeviceModel.HD210, DeviceModel.HD410, DeviceModel.HD810, DeviceModel.HD1010, DeviceModel.TD1012
												};

			// The connector handler is attached only here, so the list set for HD120 above
			// produced no resolutions. Reassigning the list after attaching the handler fills the
			// resolution list for HD120 with VGA.
			ConnectorTypeDataSource.CurrentChanged += ConnectorTypeDataSource_CurrentChanged;
			ConnectorTypeDataSource.DataSource = new[]
												{
													ConnectorType.VGA, ConnectorType.HDMI, ConnectorType.Component
												};

			// The language list has no dependants, so no handler is attached; English is selected
			// first.
			LanguageDataSource.DataSource = new[]
												{
													Language.English, Language.French, Language.Italian, Language.German, Language.Spanish, Language.Swedish
												};
			// TextToFullScreenLiveText is listed first, so it is selected by default.
			DataSourceTextConvertionType.DataSource = new[] { TextConvertionType.TextToFullScreenLiveText, TextConvertionType.TextToImage };
        }

		protected override void Dispose(bool disposing)
		{
			// components is null only if InitializeComponent never ran.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each BeginInit/EndInit and SuspendLayout/ResumeLayout pair defers binding and layout
		/// until all properties are set. Every combo box uses DropDownList, so Current is always
		/// one of the listed values, which the casts in the handlers depend on.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ButtonConvert = new Button();
			comboBoxDeviceModel = new ComboBox();
			DeviceModelDataSource = new BindingSource(components);
			comboBoxConnectorType = new ComboBox();
			ConnectorTypeDataSource = new BindingSource(components);
			comboBoxScreenResolution = new ComboBox();
			ScreenResolutionDataSource = new BindingSource(components);
			labelDeviceModel = new Label();
			labelConnectorType = new Label();
			labelScreenResolution = new Label();
			comboBoxMonitorOrientation = new ComboBox();
			MonitorOrientationDataSource = new BindingSource(components);
			labelMonitorOrientation = new Label();
			comboBoxLanguage = new ComboBox();
			LanguageDataSource = new BindingSource(components);
			labelLanguage = new Label();
			GroupBoxOptions = new GroupBox();
			ButtonCancel = new Button();
			comboBoxTextConvertionType = new ComboBox();
			DataSourceTextConvertionType = new BindingSource(components);
			((ISupportInitialize)DeviceModelDataSource).BeginInit();
			((ISupportInitialize)ConnectorTypeDataSource).BeginInit();
			((ISupportInitialize)ScreenResolutionDataSource).BeginInit();
			((ISupportInitialize)MonitorOrientationDataSource).BeginInit();
			((ISupportInitialize)LanguageDataSource).BeginInit();
			GroupBoxOptions.SuspendLayout();
			((ISupportInitialize)DataSourceTextConvertionType).BeginInit();
			SuspendLayout();

			// ButtonConvert
			ButtonConvert.Location = new Point(278, 227);
			ButtonConvert.Name = "ButtonConvert";
			ButtonConvert.Size = new Size(75, 23);
			ButtonConvert.TabIndex = 0;
			ButtonConvert.Text = "Convert";
			ButtonConvert.UseVisualStyleBackColor = true;
			ButtonConvert.Click += ButtonConvert_Click;

			// comboBoxDeviceModel
			comboBoxDeviceModel.DataSource = DeviceModelDataSource;
			comboBoxDeviceModel.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxDeviceModel.FormattingEnabled = true;
			comboBoxDeviceModel.Location = new Point(128, 24);
			comboBoxDeviceModel.Name = "comboBoxDeviceModel";
			comboBoxDeviceModel.Size = new Size(271, 21);
			comboBoxDeviceModel.TabIndex = 1;

			// comboBoxConnectorType
			comboBoxConnectorType.DataSource = ConnectorTypeDataSource;
			comboBoxConnectorType.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxConnectorType.FormattingEnabled = true;
			comboBoxConnectorType.Location = new Point(128, 56);
			comboBoxConnectorType.Name = "comboBoxConnectorType";
			comboBoxConnectorType.Size = new Size(271, 21);
			comboBoxConnectorType.TabIndex = 2;

			// comboBoxScreenResolution
			comboBoxScreenResolution.DataSource = ScreenResolutionDataSource;
			comboBoxScreenResolution.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxScreenResolution.FormattingEnabled = true;
			comboBoxScreenResolution.Location = new Point(128, 89);
			comboBoxScreenResolution.Name = "comboBoxScreenResolution";
			comboBoxScreenResolution.Size = new Size(271, 21);
			comboBoxScreenResolution.TabIndex = 3;

			// labelDeviceModel
			labelDeviceModel.AutoSize = true;
			labelDeviceModel.Location = new Point(19, 28);
			labelDeviceModel.Name = "labelDeviceModel";
			labelDeviceModel.Size = new Size(79, 13);
			labelDeviceModel.TabIndex = 4;
			labelDeviceModel.Text = "Device Model :";

			// labelConnectorType
			labelConnectorType.AutoSize = true;
			labelConnectorType.Location = new Point(19, 60);
			labelConnectorType.Name = "labelConnectorType";
			labelConnectorType.Size = new Size(86, 13);
			labelConnectorType.TabIndex = 5;
			labelConnectorType.Text = "Connector Type:";

			// labelScreenResolution
			labelScreenResolution.AutoSize = true;
			labelScreenResolution.Location = new Point(19, 93);
			labelScreenResolution.Name = "labelScreenResolution";
			labelScreenResolution.Size = new Size(97, 13);
			labelScreenResolution.TabIndex = 6;
			labelScreenResolution.Text = "Screen Resolution:";

			// comboBoxMonitorOrientation
			comboBoxMonitorOrientation.DataSource = MonitorOrientationDataSource;
			comboBoxMonitorOrientation.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxMonitorOrientation.FormattingEnabled = true;
			comboBoxMonitorOrientation.Location = new Point(129, 123);
			comboBoxMonitorOrientation.Name = "comboBoxMonitorOrientation";
			comboBoxMonitorOrientation.Size = new Size(271, 21);
			comboBoxMonitorOrientation.TabIndex = 7;

			// labelMonitorOrientation
			labelMonitorOrientation.AutoSize = true;
			labelMonitorOrientation.Location = new Point(20, 127);
			labelMonitorOrientation.Name = "labelMonitorOrientation";
			labelMonitorOrientation.Size = new Size(99, 13);
			labelMonitorOrientation.TabIndex = 8;
			labelMonitorOrientation.Text = "Monitor Orientation:";

			// comboBoxLanguage
			comboBoxLanguage.DataSource = LanguageDataSource;
			comboBoxLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxLanguage.FormattingEnabled = true;
			comboBoxLanguage.Location = new Point(129, 155);
			comboBoxLanguage.Name = "comboBoxLanguage";
			comboBoxLanguage.Size = new Size(271, 21);
			comboBoxLanguage.TabIndex = 9;

			// labelLanguage
			labelLanguage.AutoSize = true;
			labelLanguage.Location = new Point(20, 159);
			labelLanguage.Name = "labelLanguage";
			labelLanguage.Size = new Size(58, 13);
			labelLanguage.TabIndex = 10;
			labelLanguage.Text = "Language:";

			// GroupBoxOptions
			GroupBoxOptions.Controls.Add(labelMonitorOrientation);
			GroupBoxOptions.Controls.Add(comboBoxDeviceModel);
			GroupBoxOptions.Controls.Add(comboBoxConnectorType);
			GroupBoxOptions.Controls.Add(comboBoxScreenResolution);
			GroupBoxOptions.Controls.Add(labelLanguage);
			GroupBoxOptions.Controls.Add(labelDeviceModel);
			GroupBoxOptions.Controls.Add(comboBoxLanguage);
			GroupBoxOptions.Controls.Add(labelConnectorType);
			GroupBoxOptions.Controls.Add(labelScreenResolution);
			GroupBoxOptions.Controls.Add(comboBoxMonitorOrientation);
			GroupBoxOptions.Location = new Point(12, 12);
			GroupBoxOptions.Name = "GroupBoxOptions";
			GroupBoxOptions.Size = new Size(422, 193);
			GroupBoxOptions.TabIndex = 14;
			GroupBoxOptions.TabStop = false;
			GroupBoxOptions.Text = "Options";

			// ButtonCancel
			ButtonCancel.Location = new Point(359, 227);
			ButtonCancel.Name = "ButtonCancel";
			ButtonCancel.Size = new Size(75, 23);
			ButtonCancel.TabIndex = 15;
			ButtonCancel.Text = "Cancel";
			ButtonCancel.UseVisualStyleBackColor = true;
			ButtonCancel.Click += ButtonCancel_Click;

			// comboBoxTextConvertionType
			comboBoxTextConvertionType.DataSource = DataSourceTextConvertionType;
			comboBoxTextConvertionType.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxTextConvertionType.FormattingEnabled = true;
			comboBoxTextConvertionType.Location = new Point(12, 227);
			comboBoxTextConvertionType.Name = "comboBoxTextConvertionType";
			comboBoxTextConvertionType.Size = new Size(216, 21);
			comboBoxTextConvertionType.TabIndex = 11;

			// HtmlBrightAutorConverterForm
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(450, 269);
			Controls.Add(comboBoxTextConvertionType);
			Controls.Add(ButtonCancel);
			Controls.Add(GroupBoxOptions);
			Controls.Add(ButtonConvert);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "HtmlBrightAutorConverterForm";
			Text = "BrightAuthor Zone Converter";
			Load += HtmlBrightAutorConverterForm_Load;
			((ISupportInitialize)DeviceModelDataSource).EndInit();
			((ISupportInitialize)ConnectorTypeDataSource).EndInit();
			((ISupportInitialize)ScreenResolutionDataSource).EndInit();
			((ISupportInitialize)MonitorOrientationDataSource).EndInit();
			((ISupportInitialize)LanguageDataSource).EndInit();
			GroupBoxOptions.ResumeLayout(false);
			GroupBoxOptions.PerformLayout();
			((ISupportInitialize)DataSourceTextConvertionType).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// Getter is true only when all three controls are enabled; the setter switches them
		/// together. False from the start of a conversion until completion, an error or a cancelled
		/// warning.
		/// </summary>
		private bool EnableUI
		{
			get { return GroupBoxOptions.Enabled && ButtonConvert.Enabled && ButtonCancel.Enabled; }
			set
			{
				GroupBoxOptions.Enabled = value;
				ButtonConvert.Enabled = value;
				ButtonCancel.Enabled = value;
			}
		}

		private void HtmlBrightAutorConverterForm_Load(object sender, System.EventArgs e)
		{
			// Cancelling the file dialog closes the form before it is used, so Convert is
			// reachable only after a file has been chosen.
			if (!OpeningFileDialog())
			{
				Close();
			}
		}

		bool OpeningFileDialog()
		{
			var openFileDialog = new OpenFileDialog();
			// Accepts .htm, .html and .xml files.
			openFileDialog.Filter = "Html/Xml Files|*.htm;*.html;*.xml";
			openFileDialog.Title = "Select Html/Xml file for exporting it to the BrightAuthour project";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				filePath = openFileDialog.FileName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false on cancel and leaves exportingPath unchanged.
		/// </summary>
		bool OpeningFolderBrowserDialog()
		{
			using (var folderBrowserDialog = new FolderBrowserDialog())
			{
				folderBrowserDialog.Description = "Select folder for exporting BrightAuthor project";
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					exportingPath = folderBrowserDialog.SelectedPath;
					return true;
				}
			}
			return false;
		}

		private void Converter_ConvertionError(object sender, EventArgs.ConverterErrorEventArgs e)
		{
			// The form stays open with its controls re-enabled, so the user can change options and
			// try again.
			MessageBox.Show(e.Message);
			EnableUI = true;
		}

		/// <summary>
		/// Returns true when the user clicks OK and false on Cancel. Only Cancel re-enables the
		/// controls; on OK they stay disabled.
		/// </summary>
		private bool Converter_Warning(object sender, EventArgs.ConverterWarningEventArgs e)
		{
			if (MessageBox.Show(e.Message, "Warning", MessageBoxButtons.OKCancel) == DialogResult.OK)
				return true;
			
			EnableUI = true;
			return false;
		}

		/// <summary>
		/// Unknown is never listed, so it needs no case. Models HD120 to XD1230 plus HD810 and
		/// HD1010 get all three connectors; HD110, HD210 and HD410 lose Component; TD1012 gets only
		/// HDMI and Landscape. Replacing the connector list changes its Current, which runs
		/// ConnectorTypeDataSource_CurrentChanged and refreshes the resolutions.
		/// </summary>
		private void DeviceModelDataSource_CurrentChanged(object sender, System.EventArgs e)
		{
			var deviceModel = (DeviceModel)DeviceModelDataSource.Current;
			switch (deviceModel)
			{
				case DeviceModel.HD120:
				case DeviceModel.HD220:
				case DeviceModel.HD1020:
				case DeviceModel.XD230:
				case DeviceModel.XD1030:
				case DeviceModel.XD1230:
				case DeviceModel.HD810:
				case DeviceModel.HD1010:
					ConnectorTypeDataSource.DataSource = new[] { ConnectorType.VGA, ConnectorType.HDMI, ConnectorType.Component };
					MonitorOrientationDataSource.DataSource = new[] { MonitorOrientation.Landscape, MonitorOrientation.Portrait };
					break;
				case DeviceModel.HD110:
				case DeviceModel.HD210:
				case DeviceModel.HD410:
					ConnectorTypeDataSource.DataSource = new[] { ConnectorType.VGA, ConnectorType.HDMI };
					MonitorOrientationDataSource.DataSource = new[] { MonitorOrientation.Landscape, MonitorOrientation.Portrait };
					break;
				case DeviceModel.TD1012:
					ConnectorTypeDataSource.DataSource = new[] { ConnectorType.HDMI };
					MonitorOrientationDataSource.DataSource = new[] { MonitorOrientation.Landscape };
					break;
			}
		}

    	/// <summary>
    	/// Picks the resolution list from both the device and the connector. Entries are W x H x
    	/// rate with p or i for progressive or interlaced, or named broadcast standards, and are
    	/// passed to ProjectData as they stand. Example: XD1030 with Component gives 25 entries,
    	/// starting with 1920x1080x60p.
    	/// </summary>
    	private void ConnectorTypeDataSource_CurrentChanged(object sender, System.EventArgs e)
		{
			var deviceModel = (DeviceModel)DeviceModelDataSource.Current;
			switch (deviceModel)
			{
				case DeviceModel.XD230:
				case DeviceModel.XD1030:
				case DeviceModel.XD1230:
					{
						var connectorType = (ConnectorType)ConnectorTypeDataSource.Current;
						switch (connectorType)
						{
							case ConnectorType.VGA:
								ScreenResolutionDataSource.DataSource = new[] { "1440x900x75p", "1440x900x60p", "1400x1050x75p", "1400x1050x60p",
												"1360x768x60p", "1280x1024x75p", "1280x1024x60p", "1280x960x60p", "1280x800x75p", "1280x800x60p",
												"1280x768x60p", "1024x768x75p", "1024x768x60p", "800x600x75p", "800x600x60p", "640x480x60p" };
								break;
							case ConnectorType.HDMI:
								ScreenResolutionDataSource.DataSource = new[] { "1920x1080x60p", "1920x1080x59.94p", "1920x1080x50p", "1920x1080x30p",
												"1920x1080x29.97p", "1920x1080x25p", "1920x1080x24p", "1920x1080x60i", "1920x1080x59.94i", "1920x1080x50i",
												"1920x1080x24p", "1440x900x75p", "1440x900x60p", "1400x1050x75p", "1400x1050x60p", "1360x768x60p",
												"1280x1024x75p", "1280x1024x60p", "1280x960x60p", "1280x800x75p", "1280x800x60p", "1280x768x60p", "1280x720x60p",
												"1280x720x59.94p", "1280x720x50p", "1024x768x75p", "1024x768x60p", "800x600x75p", "800x600x60p", "720x576x50p",
												"720x480x60p", "720x480x59.94p", "640x480x60p", "NTSC-COMPONENT", "PAL-COMPONENT", "NTSC-M", "NTSC-M-JPN", "PAL-I",
												"PAL-BG", "PAL-N", "PAL-NC", "PAL-M"
											};
								break;
							case ConnectorType.Component:
								ScreenResolutionDataSource.DataSource = new[] { "1920x1080x60p", "1920x1080x59.94p", "1920x1080x50p", "1920x1080x30p",
												"1920x1080x29.97p", "1920x1080x25p", "1920x1080x24p", "1920x1080x60i", "1920x1080x59.94i", "1920x1080x50i",
												"1280x720x60p", "1280x720x59.94p", "1280x720x50p", "720x576x50p", "720x480x60p", "720x480x59.94p", "NTSC-COMPONENT",
												"PAL-COMPONENT", "NTSC-M", "NTSC-M-JPN", "PAL-I", "PAL-BG", "PAL-N", "PAL-NC", "PAL-M"
											};
								break;
						}
					}
					break;
				case DeviceModel.HD120:
				case DeviceModel.HD220:
				case DeviceModel.HD1020:
					{
						var connectorType = (ConnectorType)ConnectorTypeDataSource.Current;
						switch (connectorType)
						{
							case ConnectorType.VGA:
								ScreenResolutionDataSource.DataSource = new[] { 
                                    "1360x768x60p", "1280x800x60p", "1280x768x60p", "1024x768x75p", "1024x768x60p", "800x600x75p", "800x600x60p", "640x480x60p" 
                                };
								break;
							case ConnectorType.HDMI:
								ScreenResolutionDataSource.DataSource = new[] { "1920x1080x60p", "1920x1080x59.94p", "1920x1080x50p", "1920x1080x30p", 
												"1920x1080x29.97p", "1920x1080x24p", "1920x1080x60i", "1920x1080x59.94i", "1920x1080x50i", 
												"1280x720x60p", "1280x720x59.94p", "1280x720x50p", "720x576x50p", "720x480x60p", "720x480x59.94p", 
												"NTSC-COMPONENT", "PAL-COMPONENT", "NTSC-M", "NTSC-M-JPN", "PAL-I", "PAL-BG", "PAL-N", "PAL-NC", "PAL-M",
												"1360x768x60p", "1280x800x60p", "1280x768x60p", "1024x768x75p", "1024x768x60p", "800x600x75p", "800x600x60p", "640x480x60p"
											};
								break;
							case ConnectorType.Component:
								ScreenResolutionDataSource.DataSource = new[] { "1920x1080x60p", "1920x1080x59.94p", "1920x1080x50p", "1920x1080x30p",
												"1920x1080x29.97p", "1920x1080x24p", "1920x1080x60i", "1920x1080x59.94i", "1920x1080x50i", "1280x720x60p",
												"1280x720x59.94p","1280x720x50p", "720x576x50p", "720x480x60p", "720x480x59.94p", "NTSC-COMPONENT", "PAL-COMPONENT",
												"NTSC-M", "NTSC-M-JPN", "PAL-I", "PAL-BG", "PAL-N", "PAL-NC", "PAL-M"
											};
								break;
						}
					}
					break;
				// This group has no Component case, matching the device handler, which never lists
				// Component for these models.
				case DeviceModel.HD110:
				case DeviceModel.HD210:
				case DeviceModel.HD410:
					{
						var connectorType = (ConnectorType) ConnectorTypeDataSource.Current;
						switch (connectorType)
						{
							case ConnectorType.VGA:
								ScreenResolutionDataSource.DataSource = new[] { "1360x768x60p", "1280x800x60p", "1280x768x60p", "1024x768x75p" , "800x600x75p", "640x480x60p" };
								break;
							case ConnectorType.HDMI:
								ScreenResolutionDataSource.DataSource = new[] { "1920x1080x60i", "1920x1080x29.97p", "1920x1080x50p", "1920x1080x59.94i", "1920x1080x50i",
												"1920x1080x60p", "1280x800x60p", "1280x768x60p" , "1280x720x60p", "1280x720x59.94p", "1280x720x50p", 
												"720x480x60p", "720x576x50p", "1360x768x60p", "1024x768x75p", "800x600x75p", "640x480x60p", "NTSC-M",
												"PAL-I", "NTSC-M-JPN", "PAL-BG", "PAL-N", "PAL-NC", "PAL-M"
											};
								break;
						}
					}
					break;
				case DeviceModel.HD810:
				case DeviceModel.HD1010:
					{
						var connectorType = (ConnectorType)ConnectorTypeDataSource.Current;
						switch (connectorType)
						{
							case ConnectorType.VGA:
								ScreenResolutionDataSource.DataSource = new[] { "1360x768x60p", "1280x800x60p", "1280x768x60p", "1024x768x75p", "800x600x75p", "640x480x60p" };
								break;
							case ConnectorType.HDMI:
								ScreenResolutionDataSource.DataSource = new[] { "1920x1080x60i", "1920x1080x29.97p", "1920x1080x50p", "1920x1080x59.94i", "1920x1080x50i",
												"1920x1080x60p", "1280x800x60p", "1280x768x60p" , "1280x720x60p", "1280x720x59.94p", "1280x720x50p", 
												"720x480x60p", "720x576x50p", "1360x768x60p", "1024x768x75p", "800x600x75p", "640x480x60p", "NTSC-M",
												"PAL-I", "NTSC-M-JPN", "PAL-BG", "PAL-N", "PAL-NC", "PAL-M"
											};
								break;
							case ConnectorType.Component:
								ScreenResolutionDataSource.DataSource = new[] { "1920x1080x60i", "1920x1080x59.94i", "1920x1080x50i", "1280x720x60p",
												"1280x720x59.94p", "1280x720x50p", "720x480x60p", "720x576x50p", "NTSC-M",
												"PAL-I", "NTSC-M-JPN", "PAL-BG", "PAL-N", "PAL-NC", "PAL-M"
											};
								break;
						}
					}
					break;
				// TD1012 ignores the connector and gets a single resolution.
				case DeviceModel.TD1012:
					ScreenResolutionDataSource.DataSource = new[] { "1360x768x60p" };
					break;
			}
		}

		private void Converter_Converted(object sender, System.EventArgs e)
		{
			// After success the form closes.
			MessageBox.Show("Converting complete. You can open generated *.bpf file using BrightAuthor.");
			EnableUI = true;
			Close();
		}

    	/// <summary>
    	/// Order of checks: the source file must still exist, then an export folder must be picked,
    	/// then that folder must exist. Any of these failing returns before the controls are
    	/// disabled.
    	/// </summary>
    	private void ButtonConvert_Click(object sender, System.EventArgs e)
		{
			// File.Exists also returns false for a null or empty path.
			if (!System.IO.File.Exists(filePath))
			{
				MessageBox.Show("Invalid file path");
				return;
			}
			if (!OpeningFolderBrowserDialog())
				return;
			// An empty path skips this check and is passed to ProjectData as it is.
			if (!string.IsNullOrEmpty(exportingPath) && !System.IO.Directory.Exists(exportingPath))
			{
				MessageBox.Show("Invalid directory path");
				return;
			}

			// Any exception from CheckKeys is discarded, so conversion continues whatever it does.
			try
			{	
				RegistryManager.CheckKeys();
			}
			catch (Exception)
			{}
			// Disabled before Convert starts; re-enabled by the converter's event handlers or by
			// the catch below.
			EnableUI = false;
			var projectData = new Entities.ProjectData();
			projectData.FilePath = filePath;
			projectData.ExportFolder = exportingPath;
			// The project name is the source file name without its extension, for example
			// "menu.html" gives "menu".
			projectData.Name = System.IO.Path.GetFileNameWithoutExtension(projectData.FilePath);
			projectData.DeviceModel = (DeviceModel)DeviceModelDataSource.Current;
			projectData.VideoConnector = (ConnectorType)ConnectorTypeDataSource.Current;
			// Resolution entries are strings; the other selections are unboxed from the enum
			// values held in their lists.
			projectData.ScreenResolution = (string)ScreenResolutionDataSource.Current;
			projectData.MonitorOrientation = (MonitorOrientation)MonitorOrientationDataSource.Current;
			projectData.Language = (Language)LanguageDataSource.Current;
			projectData.TextConvertionType = (TextConvertionType) DataSourceTextConvertionType.Current;
			try
			{
				converter.Convert(projectData);
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Format("Converter error: {0}", exception.Message));
				EnableUI = true;
			}
		}

		private void ButtonCancel_Click(object sender, System.EventArgs e)
		{
			// Closes without converting.
			Close();
		}
    }
}
