/*
 * Checks how MainForm starts and how its settings round trip. At start it creates the local
 * settings file and lists server plugins from an integration file next to the application
 * assembly. It restores the chosen settings source on the next start, and it saves or discards
 * edits made in the settings dialog. WithPlugins writes that integration file before running a
 * test through Ui, and deletes it even when the test fails, so other tests start without plugins.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Resto.Transfer;
using Xunit;

namespace Append32Win.Tests
{
    public class StartTests
    {
        private static readonly string IntegrationFile = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "IntegrationServerSettings.xml");

        /// <summary>
        /// Запуск с тремя плагинами Integration, второй без salesWatcher
        /// </summary>
        private static void WithPlugins(Action<Ui> test)
        {
            // The first address escapes & as &amp; in XML, and the window must show it unescaped.
            File.WriteAllText(IntegrationFile, "<httpServerSettings><plugins>" +
                "<plugin><settings><server serverAddress='http://one?a=1&amp;b=2'/><salesWatcher ordersPath='/one'/></settings></plugin>" +
                "<plugin><settings><server serverAddress='http://skipped'/></settings></plugin>" +
                "<plugin><settings><server serverAddress='http://two'/><salesWatcher ordersPath='/two'/></settings></plugin>" +
                "</plugins></httpServerSettings>");
            try
            {
                Ui.Run(test);
            }
            finally
            {
                File.Delete(IntegrationFile);
            }
        }

        [Fact]
        public void StartCreatesSettingsAndListsPlugins()
        {
            WithPlugins(ui =>
            {
                var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Append32", "Append32Win.xml");
                // The settings file is deleted before the window is built, which checks that the
                // constructor alone recreates it; the form is never shown.
                File.Delete(settingsFile);
                var form = new MainForm();

                Assert.True(File.Exists(settingsFile));
                // Entries are numbered by plugin position, so the second plugin, which lacks
                // salesWatcher, is skipped and the third keeps number 3.
                Assert.Equal(new[] { "1: http://one?a=1&b=2", "3: http://two" }, Ui.Get<ComboBox>(form, "comboBoxIntegrations").Items.Cast<object>().Select(i => i.ToString()));
                Assert.True(Ui.Get<RadioButton>(form, "radioButtonSelfSettings").Checked);
            });
        }

        [Fact]
        public void SettingsSourceIsRestoredAtNextStart()
        {
            WithPlugins(ui =>
            {
                var form = ui.Open(s => { });
                Ui.Get<RadioButton>(form, "radioButtonIntegrationSettings").Checked = true;
                // Index 1 is the second listed entry, the third plugin, and its ordersPath fills
                // the backup path box.
                Ui.Get<ComboBox>(form, "comboBoxIntegrations").SelectedIndex = 1;
                Assert.Equal("/two", Ui.Get<TextBox>(form, "tbBackupPath").Text);
                form.Close();

                // A new window built after the first one closes must restore both the settings
                // source and the selected plugin.
                form = new MainForm();
                Assert.True(Ui.Get<RadioButton>(form, "radioButtonIntegrationSettings").Checked);
                Assert.Equal("3: http://two", Ui.Get<ComboBox>(form, "comboBoxIntegrations").SelectedItem.ToString());
            });
        }

        [Fact]
        public void SettingsOkSavesAndNextImportUsesThemCancelKeeps()
        {
            var path = Dbf.NewFolder();
            Dbf.Sale(Path.Combine(path, "a"), new DateTime(2012, 1, 15));
            var url = "http://rms-" + Guid.NewGuid().ToString("N");
            Ui.Run(ui =>
            {
                var form = ui.Open(s => s.SalesPath = path);
                // The dialog handler below captures this variable, so reassigning it changes how
                // the next settings dialog closes.
                var answer = DialogResult.Cancel;
                // Only PropertySettingsForm is handled here; for any other dialog the handler
                // returns false, so Ui's default answering applies.
                ui.Dialog = dialog =>
                {
                    var settingsForm = dialog as PropertySettingsForm;
                    if (settingsForm != null)
                    {
                        ((Settings)settingsForm.SelectedObject).ServerRmsUrl = url;
                        settingsForm.DialogResult = answer;
                    }
                    return settingsForm != null;
                };
                Ui.Click(form, "ButtonSettingsClick");
                // Settings are reloaded from disk, so the assertion sees what was saved rather
                // than the edited object.
                Settings.Initialize();
                Assert.NotEqual(url, BaseSettings<Settings>.Instance.ServerRmsUrl);

                answer = DialogResult.OK;
                Ui.Click(form, "ButtonSettingsClick");
                Settings.Initialize();
                Assert.Equal(url, BaseSettings<Settings>.Instance.ServerRmsUrl);
                // After OK, the import stores its document under the new address.
                Ui.Click(form, "DataGridView1DoubleClick");
                Assert.Single(RmsServerData.Load(url).Documents);
            });
        }
    }
}
