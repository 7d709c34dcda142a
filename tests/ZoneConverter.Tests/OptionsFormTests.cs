/*
 * Builds the converter form without showing it and checks how its option combo boxes fill and
 * refill as the device model and the connector change. It checks the default items first, then a
 * model with one connector, one orientation and one resolution, then a model whose HDMI connector
 * offers 24 resolutions.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrightAuthorZoneConverter;
using BrightAuthorZoneConverter.Enums;
using Xunit;

namespace ZoneConverter.Tests
{
    public class OptionsFormTests
    {
        /// <summary>
        /// Reads a non-public control field of the form by reflection, since the tests cannot reach
        /// the combo boxes otherwise.
        /// </summary>
        private static T Field<T>(Form form, string name)
        {
            return (T)typeof(HtmlBrightAutorConverterForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static object[] Items(Form form, string comboBox)
        {
            return Field<ComboBox>(form, comboBox).Items.Cast<object>().ToArray();
        }

        [Fact]
        public void ModelFillsConnectorsAndOrientationsAndConnectorFillsResolutions()
        {
            using (var form = new HtmlBrightAutorConverterForm())
            {
                // A binding context lets the data-bound combo boxes fill their items while the
                // form is never shown.
                form.BindingContext = new BindingContext();
                Assert.Equal(12, Items(form, "comboBoxDeviceModel").Length);
                Assert.Equal(6, Items(form, "comboBoxLanguage").Length);
                Assert.Equal(new object[] { TextConvertionType.TextToFullScreenLiveText, TextConvertionType.TextToImage }, Items(form, "comboBoxTextConvertionType"));
                Assert.Equal(8, Items(form, "comboBoxScreenResolution").Length);

                Field<ComboBox>(form, "comboBoxDeviceModel").SelectedItem = DeviceModel.TD1012;
                Assert.Equal(new object[] { ConnectorType.HDMI }, Items(form, "comboBoxConnectorType"));
                Assert.Equal(new object[] { MonitorOrientation.Landscape }, Items(form, "comboBoxMonitorOrientation"));
                Assert.Equal(new object[] { "1360x768x60p" }, Items(form, "comboBoxScreenResolution"));

                // Changing the model refills the connectors; picking HDMI then refills the
                // resolutions.
                Field<ComboBox>(form, "comboBoxDeviceModel").SelectedItem = DeviceModel.HD410;
                Assert.Equal(new object[] { ConnectorType.VGA, ConnectorType.HDMI }, Items(form, "comboBoxConnectorType"));
                Field<ComboBox>(form, "comboBoxConnectorType").SelectedItem = ConnectorType.HDMI;
                Assert.Equal(24, Items(form, "comboBoxScreenResolution").Length);
            }
        }
    }
}
