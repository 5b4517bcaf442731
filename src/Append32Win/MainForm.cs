/*
 * A Windows Forms window that lists sales folders found under a root directory, lets the user pick
 * either the local settings or one of the loaded integration settings, and sends the selected
 * sales, or a menu, to the import service. The constructor loads settings and chooses a source.
 * ApplySettings then fills the path boxes and rebuilds the grid through LoadFromPath. The `sales`
 * list is the grid's data source, so grid row indexes are used directly as list indexes. Each
 * server action first runs InitConnection with the current settings. The Test button matches local
 * session headers against document headers from the server and records the matches in
 * rmsDocuments, which the Delete button reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Append32Win.Properties;
using log4net;
using Resto.Common;
using Resto.Common.Extensions;
using Resto.Framework.Common;
using Resto.Framework.Common.XmlSerialization;
using Resto.Framework.Data;
using Resto.Data;
using Resto.StoreHouseInterface;
using Resto.StoreHouseInterface.Sales;
using Resto.Integration;
using Resto.UI.Common.BackgroundTask;
using Resto.StoreHouseInterface.Menu;
using Resto.Data.Cooperation.Export;
using Resto.Transfer;

namespace Append32Win
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class MainForm : Form
    {
        /// <summary>
        /// A single static logger is shared by all instances; the Log property reads it through the
        /// wrapper.
        /// </summary>
        private static readonly LogWrapper logWrapper = new LogWrapper(typeof(MainForm));
        private ILog Log { get { return logWrapper.Log; } }

        /// <summary>
        /// Bound to the grid. LoadFromPath replaces it with a new list rather than clearing it, and
        /// sorts it before binding, so a grid row index is a valid index into this list.
        /// </summary>
        private List<RKeeperSaleInfo> sales = new List<RKeeperSaleInfo>();
        /// <summary>
        /// Initialised with the sales mask in ApplySettings before LoadFromPath parses folder
        /// names. If SalesMask is empty, Init is skipped and any earlier initialisation stays in
        /// effect.
        /// </summary>
        private readonly RKSalesHelper rkSalesHelper = new RKSalesHelper();
        private readonly ImportByMenuCodeHelper importByMenuCodeHelper = new ImportByMenuCodeHelper();
        /// <summary>
        /// Filled once in LoadIntegrationSettings; the same objects are the combo box items, so the
        /// selected item can be cast back to Settings.
        /// </summary>
        private readonly List<Settings> integrationSettings = new List<Settings>();
        /// <summary>
        /// Keyed by a sale's FullFolderName. ButtonTestClick fills it; the grid's current-cell
        /// handler and ButtonDeleteClick read it.
        /// </summary>
        private readonly Dictionary<string, ExternalProfitTaking> rmsDocuments = new Dictionary<string, ExternalProfitTaking>();

        /// <summary>
        /// Stays false while the constructor sets radio buttons and the combo box. This makes their
        /// change handlers return early instead of calling ApplySettings part-way through setup.
        /// </summary>
        readonly bool inited = false;

        public MainForm()
        {            
            InitializeComponent();
            // Settings and the integration tool are initialised before any access to
            // BaseSettings<Settings>.Instance below.
            Settings.Initialize();
            BaseIntegrationTool.Initialize("Append32Win.log");

            // If no stored local settings exist yet, the current instance is saved. This gives
            // later Save and LoadInstance calls something to work with.
            if (!BaseSettings<Settings>.Instance.Exist())
            {
                BaseSettings<Settings>.Save(BaseSettings<Settings>.Instance);
            }

            checkBoxByCode.Checked = false;
            dataGridView1.ReadOnly = true;

            // Picks the settings source and calls ApplySettings, which fills the path boxes and
            // loads the grid before `inited` becomes true.
            LoadIntegrationSettings();

            inited = true;

            // Opens the connection with whichever settings LoadIntegrationSettings selected.
            InitConnection();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The chosen integration is remembered by its ToString text so LoadIntegrationSettings
            // can find it again on the next start. Storing null means local settings are used next
            // time.
            if (radioButtonIntegrationSettings.Checked)
            {
                BaseSettings<Settings>.Instance.IntegrationSettingsUrl = comboBoxIntegrations.SelectedItem?.ToString();
            }
            else
            {
                BaseSettings<Settings>.Instance.IntegrationSettingsUrl = null;
            }
            // Saves the local instance, including any SalesPath or Reserve edits made while local
            // mode was active.
            BaseSettings<Settings>.Save(BaseSettings<Settings>.Instance);
        }

        private void LoadIntegrationSettings()
        {
            integrationSettings.AddRange(SettingsLoader.Load());

            if (integrationSettings.Count == 0)
            {
                radioButtonIntegrationSettings.Enabled = false;
            }
            else
            {
                comboBoxIntegrations.Items.AddRange(integrationSettings.ToArray());
                // Prefers the entry whose text equals the saved value. FirstOrDefault yields null
                // when nothing matches, and the fallback below handles that case.
                comboBoxIntegrations.SelectedItem =
                    (!String.IsNullOrEmpty(BaseSettings<Settings>.Instance.IntegrationSettingsUrl))
                        ? integrationSettings.FirstOrDefault(
                            i => i.ToString() == BaseSettings<Settings>.Instance.IntegrationSettingsUrl)
                        : integrationSettings.First();
            }

            // Integration mode is restored only when a value was saved, at least one integration
            // exists and the saved value matched an entry. For example, if the saved entry is no
            // longer loaded, SelectedItem is null, local mode is chosen and the combo box shows
            // the first entry.
            if (!String.IsNullOrEmpty(BaseSettings<Settings>.Instance.IntegrationSettingsUrl) &&
                radioButtonIntegrationSettings.Enabled && comboBoxIntegrations.SelectedItem != null)
            {
                radioButtonIntegrationSettings.Checked = true;
            }
            else
            {
                radioButtonSelfSettings.Checked = true;

                if (comboBoxIntegrations.SelectedItem == null && integrationSettings.Any())
                {
                    comboBoxIntegrations.SelectedItem = integrationSettings.First();
                }
            }

            // Called directly because the radio-button handlers return early while `inited` is
            // false.
            UpdateSettingsVisible(radioButtonIntegrationSettings.Checked);

            ApplySettings();
        }

        private Settings GetCurrentSettings()
        {
            // In integration mode this is the combo box item cast with `as`, and is null when
            // nothing is selected. Otherwise it is the shared local instance, so callers that set
            // SalesPath, MenuPath or Reserve change the object saved on closing.
            return radioButtonIntegrationSettings.Checked
                ? comboBoxIntegrations.SelectedItem as Settings
                : BaseSettings<Settings>.Instance;
        }

        private void ApplySettings(Settings settings)
        {
            textBoxMenuPath.Text = settings.MenuPath;

            // The grid is reloaded only when the sales path differs from the text box. Switching
            // between settings that share a SalesPath keeps the current grid and the helper's
            // mask.
            if (tbBackupPath.Text != settings.SalesPath)
            {
                tbBackupPath.Text = settings.SalesPath;
                if (!string.IsNullOrEmpty(settings.SalesMask))
                {
                    rkSalesHelper.Init(settings.SalesMask, settings.FolderToDepartment, settings.FolderToConception);
                }
                LoadFromPath(settings.SalesPath);
            }

            // Setting Checked raises checkBoxReserve_CheckedChanged, which writes the same value
            // back into the current settings.
            checkBoxReserve.Checked = settings.Reserve;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void LoadFromPath(string path)
        {
            // If the path does not exist, the grid is bound to this empty list.
            sales = new List<RKeeperSaleInfo>();
            if (Directory.Exists(path))
            {
                foreach (var dir in Directory.GetDirectories(path, "*", SearchOption.AllDirectories))
                {
                    // Passes the folder path relative to the root without its leading separator.
                    // For example, root "D:\Sales" and folder "D:\Sales\A\B" give "A\B", because
                    // the substring starts at path.Length + 1. Folders the helper returns null for
                    // are skipped.
                    var si = rkSalesHelper.ParseDirectoryName(dir.Substring(path.Length + 1, dir.Length - path.Length - 1), dir);
                    if (si != null)
                    {
                        sales.Add(new RKeeperSaleInfo(si, dir));
                    }
                }

                // Orders by department, then by date; Nullable.Compare puts a null date before any
                // value. Sorting happens before binding so list order matches row order.
                sales.Sort((d1, d2) =>
                {
                    var res = string.Compare(d1.DepartmentId, d2.DepartmentId);
                    if (res == 0)
                    {
                        return Nullable.Compare(d1.SalesDate, d2.SalesDate);
                    }
                    return res;
                });
            }

            dataGridView1.DataSource = sales;
            dataGridView1.Refresh();
            dataGridView1.Update();
        }

        private RKeeperSaleInfo GetSelectedSale()
        {
            // The new-row placeholder has no entry in `sales`, so it is treated as no selection.
            return (dataGridView1.CurrentRow == null || dataGridView1.CurrentRow.IsNewRow)
                       ? null
                       : sales[dataGridView1.CurrentRow.Index];
        }

        private void DataGridView1DoubleClick(object sender, EventArgs e)
        {
            var sale = GetSelectedSale();
            if (sale == null)
            {
                return;
            }

            // Double-click imports one sale after a yes/no confirmation.
            if (MessageBox.Show(this, string.Format(Resources.ImportSaleQuestion, sale), "", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                try
                {
                    // The connection is re-initialised before each server call so the currently
                    // chosen settings are used.
                    InitConnection();
                    // In by-code mode the menu folder must be valid, and the helper does the
                    // import. The early return skips the success message below.
                    if (checkBoxByCode.Checked)
                    {
                        if (!CheckRkMenuPath())
                        {
                            return;
                        }
                        importByMenuCodeHelper.ImportByArticul(sale, GetCurrentSettings(), sale.ConceptiontId);
                        return;
                    }
                    else
                    {
                        var settings = GetCurrentSettings();
                        // Loads sessions from the sale's folder using its department, the Reserve
                        // flag and the deleted-sales flag. The sale's conception id is then
                        // stamped on every session.
                        var exportCafeSessions = ImportFromRKeeper.LoadSales(sale.FullFolderName, sale.DepartmentId, settings.Reserve, settings.ImportDeletedSales);
                        exportCafeSessions.ForEach(s => s.ConceptionCode = sale.ConceptiontId);

                        // With no sessions the user is told there are no sales for this date and
                        // nothing is sent.
                        if (exportCafeSessions.Count == 0)
                        {
                            MessageBox.Show(this, @"Продаж за эту дату нет");
                            return;
                        }
                        else
                        {
                            // CallSync waits for the service before returning, so the form does
                            // not respond during the import.
                            TransferServiceClientFactory.ImportService.ImportExternalSalesDataWithMappings(exportCafeSessions, false, true).CallSync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged, shown with the full exception text, and skips the
                    // success message.
                    Log.Error(@"Failed ImportSales", ex);
                    MessageBox.Show(this, @"Произошла ошибка: " + ex, @"Ошибка");
                    return;
                }

                MessageBox.Show(this, @"Данные успешно проимпортированы");
            }
        }

        private void SaveSessionToXml(ExternalCafeSession externalCafeSession)
        {
            var stringBuilder = new StringBuilder();
            var xmlSettings = new XmlWriterSettings { Indent = true, CheckCharacters = false, OmitXmlDeclaration = true };
            var fileName = string.Format("c:\\Sale-{0}.xml", externalCafeSession.SessionNumber);
            File.Delete(fileName);
            using (var fileWriter = File.CreateText(fileName))
            {
                using (var writer = XmlWriter.Create(stringBuilder, xmlSettings))
                {
                    Serializer.SerializeToDocument(externalCafeSession, writer, externalCafeSession.GetType().Name);
                }
                fileWriter.Write(stringBuilder.ToString());
            }
        }

        public void InitConnection()
        {
            // Uses whichever settings the form currently has selected.
            InitConnection(GetCurrentSettings());
        }

        public static void InitConnection(Settings settings)
        {
            // Passes a callback to BaseIntegrationTool. The callback switches the entity manager
            // to a non-caching provider, resets its instance and turns on the temporary cache.
            BaseIntegrationTool.InitConnection(settings, () => 
            {
                EntityManager.EntitiesProviderFactory = new NonCacheEntitiesProviderFactory(true);
                EntityManager.ResetInstance();
                NonCacheEntityManager.UseTemporaryCache = true;
            });
        }

        private void ButtonBrowseSalesClick(object sender, EventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog { SelectedPath = tbBackupPath.Text };
            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The chosen folder is written into the current settings object and the grid is
                // reloaded from it.
                GetCurrentSettings().SalesPath = folderBrowserDialog.SelectedPath;
                LoadFromPath(folderBrowserDialog.SelectedPath);
            }
        }

        private void ButtonCloseClick(object sender, EventArgs e)
        {
            Close();
        }

        private void ButtonMenuPathBrowseClick(object sender, EventArgs e)
        {
            var settings = GetCurrentSettings();
            var folderBrowserDialog = new FolderBrowserDialog
                                           {
                                               SelectedPath = string.IsNullOrEmpty(textBoxMenuPath.Text)
                                                                  ? settings.MenuPath
                                                                  : textBoxMenuPath.Text
                                           };
            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Stored in both the settings and the text box; CheckRkMenuPath and menu import
                // read the text box.
                settings.MenuPath = folderBrowserDialog.SelectedPath;
                textBoxMenuPath.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void CheckBoxByCodeCheckedChanged(object sender, EventArgs e)
        {
            // The code-check button is usable only while by-code mode is on.
            buttonCheckSifr.Enabled = checkBoxByCode.Checked;
        }

        private void ButtonCheckSifrClick(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentRow == null || dataGridView1.CurrentRow.IsNewRow)
            {
                return;
            }

            var selectedSale = GetSelectedSale();
            if (selectedSale == null)
            {
                return;
            }

            try
            {
                if (!CheckRkMenuPath())
                {
                    return;
                }
                var errors = new StringBuilder();
                var warnings = new StringBuilder();
                // The helper appends to both builders. Any text in either one opens a dialog
                // listing errors and warnings; otherwise the data is reported as correct.
                importByMenuCodeHelper.CheckSalesByArticul(selectedSale, errors, warnings, GetCurrentSettings(), selectedSale.ConceptiontId);
                if (!String.IsNullOrEmpty(errors.ToString()) || !String.IsNullOrEmpty(warnings.ToString()))
                {
                    new InfoDialog("Есть ошибки: " + "\r\n" + errors + "\r\n" + "Предупреждения: " +
                               "\r\n" + warnings).ShowDialog();
                }
                else
                {
                    MessageBox.Show(this, @"Данные корректны", @"Info");
                }
            }
            catch (Exception ex)
            {
                Log.Error(@"Failed CheckSifr", ex);
                MessageBox.Show(this, @"Произошла ошибка: " + ex, @"Ошибка");
            }
        }

        private void ButtonImportMenuClick(object sender, EventArgs e)
        {
            try
            {
                // Menu import needs a valid menu folder and a selected sale, whose conception id
                // and sessions go along with the menu.
                if (!CheckRkMenuPath())
                {
                    return;
                }

                var selectedSale = GetSelectedSale();
                if (selectedSale == null)
                {
                    return;
                }

                InitConnection();

                var settings = GetCurrentSettings();
                var externalCafeSessions = ImportFromRKeeper.LoadSales(selectedSale.FullFolderName, selectedSale.DepartmentId, settings.Reserve, settings.ImportDeletedSales);
                externalCafeSessions.ForEach(s => s.ConceptionCode = selectedSale.ConceptiontId);

                var menuPath = textBoxMenuPath.Text;
                // Cooking-place types are read from the menu only when LoadCookingPlaceFromMenu is
                // set; otherwise only food, cost and income items are loaded.
                var typeFilter = !settings.LoadCookingPlaceFromMenu ? new List<RKDbType> { RKDbType.Food, RKDbType.Cost, RKDbType.Income, } : new List<RKDbType> { RKDbType.Food, RKDbType.CookingPlaceTypes, RKDbType.Cost, RKDbType.Income, };
                // The raw menu read from the folder is converted into the form the import service
                // takes.
                var rKeeperMenu = MenuAdapter.Convert(RkMenu.Load(menuPath, typeFilter));
                SerializeTest.Test(rKeeperMenu);
                // Settings flags and the sale's conception are copied onto the converted menu
                // before sending.
                rKeeperMenu.LoadCookingPlaceFromMenu = settings.LoadCookingPlaceFromMenu;
                rKeeperMenu.DefaultCookingPlaceTypeName = settings.DefaultCookingPlaceName;
                rKeeperMenu.LoadDeleted = settings.LoadDeleted;
                rKeeperMenu.Conception = selectedSale.ConceptiontId;

                // Пока выгружаем продажи только в том случае, если установлен флаг выгружать только продажи из кухонь, которые есть в продажах
                TransferServiceClientFactory.ImportService.ImportRKeeperMenuAndSales(rKeeperMenu, settings.LoadOnlyInSales ? externalCafeSessions : null, false).CallSync();
                
                MessageBox.Show(this, @"Данные успешно проимпортированы");
            }
            catch (Exception ex)
            {
                Log.Error(@"Failed CheckSifr", ex);
                MessageBox.Show(this, @"Произошла ошибка: " + ex, @"Ошибка");
            }
        }

        private bool CheckRkMenuPath()
        {
            // Returns false after a message when the text box is empty or names a folder that does
            // not exist.
            if (string.IsNullOrEmpty(textBoxMenuPath.Text) || !Directory.Exists(textBoxMenuPath.Text))
            {
                MessageBox.Show(@"Не задана директория с меню");
                return false;
            }
            return true;
        }

        private void ButtonSettingsClick(object sender, EventArgs e)
        {
            var settings = GetCurrentSettings();
            // The dialog edits a copy, so Cancel leaves the current settings untouched.
            using (var settingsForm = new PropertySettingsForm(settings.GetCopy()))
            {
                if (settingsForm.ShowDialog() != DialogResult.OK)
                    return;

                // The edited copy is saved as the local settings and the instance is reloaded, so
                // ApplySettings reads the new values.
                BaseSettings<Settings>.Save((Settings)settingsForm.SelectedObject);
                BaseSettings<Settings>.LoadInstance();

                ApplySettings();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ButtonTestClick(object sender, EventArgs e)
        {
            // Matches from an earlier run are dropped first, so the Delete button reflects only
            // this run.
            rmsDocuments.Clear();

            if (sales.Count == 0)
            {
                return;
            }

            try
            {
                InitConnection();

                // Chain mode is decided from the first sale alone: a non-empty department id
                // selects the chain form of the header lookup and of every key built below.
                var isChain = !String.IsNullOrEmpty(sales[0].DepartmentId);
                Log.Info("isChain: " + isChain);
                var rmsDocsFromDb = RmsSessionKey.GetDocumentHeaders(isChain);
                Log.Info("Rms docs: " + rmsDocsFromDb.Count);

                foreach (var sale in sales)
                {
                    // Every sale's Imported flag is reset so the grid shows only this run's
                    // results.
                    sale.Imported = false;
                    var loader = new RKSalesLoader(sale.FullFolderName, sale.DepartmentId, sale.ConceptiontId);
                    // Only session headers are read, using the Reserve checkbox state.
                    var cafeSessions = loader.LoadHeader(checkBoxReserve.Checked);
                    if (cafeSessions.Count == 0)
                    {
                        // Если кассовых смен нет, то нам нечего здесь проверять
                        sale.Imported = true;
                    }
                    else
                    {
                        // The grid's total is taken from the first payout of the first session.
                        sale.TotalSum = cafeSessions[0].PayOuts[0].Sum.GetValueOrFakeDefault();
                        // A key built from the first session, the sale and the chain mode is
                        // looked up among the server headers. On a match the document is stored
                        // under the folder name and the sale is marked imported.
                        var rmsSessionKey = RmsSessionKey.Create(cafeSessions[0], sale, isChain);
                        if (rmsDocsFromDb.ContainsKey(rmsSessionKey))
                        {
                            rmsDocuments.Add(sale.FullFolderName, rmsDocsFromDb[rmsSessionKey]);
                            sale.Imported = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, @"ButtonTestClick ошибка: " + ex, @"Ошибка");
            }
            finally
            {
                // The grid is refreshed even after a failure, so flags set before the exception
                // are still shown.
                dataGridView1.Refresh();
                dataGridView1.Update();
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void ButtonImportSalesClick(object sender, EventArgs e)
        {
            InitConnection();

            var selectedSales = new List<RKeeperSaleInfo>();
            // Several selected cells can share a row, so sales are collected without duplicates.
            // For example, three cells in row 2 and one in row 5 give two sales.
            foreach (DataGridViewCell selectedCell in dataGridView1.SelectedCells)
            {
                var sale = sales[selectedCell.RowIndex];
                if (!selectedSales.Contains(sale))
                {
                    selectedSales.Add(sale);
                }
            }

            // Sorted by date so the confirmation and the import follow chronological order.
            selectedSales.Sort((i1, i2) => Nullable.Compare(i1.SalesDate, i2.SalesDate));

            if (MessageBox.Show(this, string.Format(Resources.ImportSaleQuestion,
                Environment.NewLine + string.Join(Environment.NewLine, selectedSales.Select(i => i.ToString()).ToArray())), "", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            // More than one sale is passed to ImportForm and this method ends there, so the loop
            // below handles at most one sale.
            if (selectedSales.Count > 1)
            {
                using (var importForm = new ImportForm(selectedSales, GetCurrentSettings()))
                {
                    importForm.ShowDialog();
                }

                return;
            }

            var sb = new StringBuilder();

            foreach (var sale in selectedSales)
            {
                Log.InfoFormat(@"Import: {0}, {1}", sale.SalesDate, sale.FullFolderName);
                try
                {
                    InitConnection();

                    var settings = GetCurrentSettings();
                    var exportCafeSessions = ImportFromRKeeper.LoadSales(sale.FullFolderName, sale.DepartmentId, settings.Reserve, settings.ImportDeletedSales);
                    exportCafeSessions.ForEach(s => s.ConceptionCode = sale.ConceptiontId);

                    // A sale with no sessions is skipped without an error entry.
                    if (exportCafeSessions.Count == 0)
                    {
                        continue;
                    }

                    TransferServiceClientFactory.ImportService.ImportExternalSalesDataWithMappings(
                        exportCafeSessions, false, true).CallSync();
                }
                catch (Exception ex)
                {
                    // Each failure is logged, and its message is added to the summary under the
                    // sale's text.
                    Log.Error(@"Failed ImportSales", ex);
                    if (selectedSales.Count > 0)
                    {
                        sb.Append(sale);
                        sb.Append(@": ");
                        sb.AppendLine(ex.Message);
                    }
                    else
                    {
                        MessageBox.Show(this, @"Произошла ошибка: " + ex, @"Ошибка");
                    }
                }
            }

            // An empty summary means no sale reported an error.
            if (sb.Length == 0)
            {
                MessageBox.Show(this, @"Данные успешно проимпортированы");
            }
            else
            {
                MessageBox.Show(this, @"Произошли ошибки: " + Environment.NewLine + sb, @"Ошибка");
            }
        }

        private void DataGridView1CurrentCellChanged(object sender, EventArgs e)
        {
            var sale = GetSelectedSale();
            if (sale == null)
            {
                return;
            }

            // Delete is enabled only for a folder the last Test run matched to a server document.
            // With no current row the button keeps its previous state.
            buttonDelete.Enabled = rmsDocuments.ContainsKey(sale.FullFolderName);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ButtonDeleteClick(object sender, EventArgs e)
        {
            try
            {
                var selectedSale = GetSelectedSale();
                // Checked again because the selection may have changed since the button was
                // enabled.
                if (selectedSale == null || !rmsDocuments.ContainsKey(selectedSale.FullFolderName))
                {
                    return;
                }
                InitConnection();
                // Asks the export service to delete the session by the document guid that the Test
                // run stored for this folder.
                TransferServiceClientFactory.ExportService
                        .DeleteSessions(
                            new HashSet<Guid> {rmsDocuments[selectedSale.FullFolderName].RmsDocumentGuid.GetValueOrFakeDefault()})
                        .CallSync();
                MessageBox.Show(this, @"Кассовая смена удалена");
            }
            catch (Exception ex)
            {
                Log.Error("Failed ImportSales", ex);
                MessageBox.Show(this, @"Произошла ошибка: " + ex, @"Ошибка");
            }
        }

        private void ShowNeedRestartDialog()
        {
            if (MessageBox.Show(@"После изменения напаметров необходимо перезапустить приложение. Перезапустить сейчас?", @"Изменение параметров", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            Close();
            new Thread(() => Process.Start(new ProcessStartInfo(Assembly.GetExecutingAssembly().Location))).Start();
        }

        /// <summary>
        /// Integration mode enables only the combo box and disables the controls that edit settings
        /// or paths; local mode does the reverse.
        /// </summary>
        private void UpdateSettingsVisible(bool settingsFromIntegration)
        {
            comboBoxIntegrations.Enabled = settingsFromIntegration;

            // обновление интерфейса
            checkBoxReserve.Enabled = !settingsFromIntegration;
            buttonSettings.Enabled = !settingsFromIntegration;
            tbBackupPath.Enabled = !settingsFromIntegration;
            buttonBrowseSales.Enabled = !settingsFromIntegration;
            textBoxMenuPath.Enabled = !settingsFromIntegration;
            buttonMenuPathBrowse.Enabled = !settingsFromIntegration;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes designer-created components before the base form cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void radioButtonSelfSettings_CheckedChanged(object sender, EventArgs e)
        {
            // Switching radio buttons raises the change event on both, so only the newly checked
            // one acts.
            if (!inited || !radioButtonSelfSettings.Checked)
                return;

            UpdateSettingsVisible(false);
            ApplySettings();
        }

        private void radioButtonIntegrationSettings_CheckedChanged(object sender, EventArgs e)
        {
            if (!inited || !radioButtonIntegrationSettings.Checked)
                return;

            UpdateSettingsVisible(true);
            ApplySettings();
        }

        private void comboBoxIntegrations_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored during construction; afterwards a new integration entry is applied at once.
            if (!inited)
                return;

            ApplySettings();
        }

        private void checkBoxReserve_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the checkbox into whichever settings object is current; ApplySettings sets
            // the checkbox from that same object.
            GetCurrentSettings().Reserve = checkBoxReserve.Checked;
        }

        private void ApplySettings()
        {
            ApplySettings(GetCurrentSettings());
        }

        private IContainer components;
        private DataGridView dataGridView1;
        private Button buttonClose;
        private TextBox tbBackupPath;
        private Button buttonBrowseSales;
        private Label label1;
        private CheckBox checkBoxByCode;
        private TextBox textBoxMenuPath;
        private Button buttonMenuPathBrowse;
        private Button buttonCheckSifr;
        private CheckBox checkBoxReserve;
        private Button buttonImportMenu;
        private Button buttonSettings;
        private Label label2;
        private Button buttonTest;
        private Button buttonImportSales;
        private Button buttonDelete;
        private RadioButton radioButtonSelfSettings;
        private RadioButton radioButtonIntegrationSettings;
        private ComboBox comboBoxIntegrations;

        /// <summary>
        /// Creates and places the controls and wires their handlers. checkBoxByCode and
        /// buttonCheckSifr start hidden, and buttonDelete and buttonCheckSifr start disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new DataGridView();
            this.buttonClose = new Button();
            this.tbBackupPath = new TextBox();
            this.buttonBrowseSales = new Button();
            this.label1 = new Label();
            this.checkBoxByCode = new CheckBox();
            this.textBoxMenuPath = new TextBox();
            this.buttonMenuPathBrowse = new Button();
            this.buttonCheckSifr = new Button();
            this.checkBoxReserve = new CheckBox();
            this.buttonImportMenu = new Button();
            this.buttonSettings = new Button();
            this.label2 = new Label();
            this.buttonTest = new Button();
            this.buttonImportSales = new Button();
            this.buttonDelete = new Button();
            this.radioButtonSelfSettings = new RadioButton();
            this.radioButtonIntegrationSettings = new RadioButton();
            this.comboBoxIntegrations = new ComboBox();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new Point(4, 60);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new Size(1013, 247);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.DoubleClick += new EventHandler(this.DataGridView1DoubleClick);
            this.dataGridView1.CurrentCellChanged += new EventHandler(this.DataGridView1CurrentCellChanged);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(942, 313);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.ButtonCloseClick);
            // 
            // tbBackupPath
            // 
            this.tbBackupPath.Location = new Point(105, 8);
            this.tbBackupPath.Name = "tbBackupPath";
            this.tbBackupPath.Size = new Size(260, 20);
            this.tbBackupPath.TabIndex = 2;
            // 
            // buttonBrowseSales
            // 
            this.buttonBrowseSales.Location = new Point(367, 6);
            this.buttonBrowseSales.Name = "buttonBrowseSales";
            this.buttonBrowseSales.Size = new Size(25, 23);
            this.buttonBrowseSales.TabIndex = 3;
            this.buttonBrowseSales.Text = "...";
            this.buttonBrowseSales.UseVisualStyleBackColor = true;
            this.buttonBrowseSales.Click += new EventHandler(this.ButtonBrowseSalesClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(1, 11);
            this.label1.Name = "label1";
            this.label1.Size = new Size(98, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Путь к продажам:";
            // 
            // checkBoxByCode
            // 
            this.checkBoxByCode.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.checkBoxByCode.AutoSize = true;
            this.checkBoxByCode.Location = new Point(462, 319);
            this.checkBoxByCode.Name = "checkBoxByCode";
            this.checkBoxByCode.Size = new Size(122, 17);
            this.checkBoxByCode.TabIndex = 5;
            this.checkBoxByCode.Text = "Загружать по Коду";
            this.checkBoxByCode.UseVisualStyleBackColor = true;
            this.checkBoxByCode.Visible = false;
            this.checkBoxByCode.CheckedChanged += new EventHandler(this.CheckBoxByCodeCheckedChanged);
            // 
            // textBoxMenuPath
            // 
            this.textBoxMenuPath.Location = new Point(105, 32);
            this.textBoxMenuPath.Name = "textBoxMenuPath";
            this.textBoxMenuPath.Size = new Size(260, 20);
            this.textBoxMenuPath.TabIndex = 6;
            // 
            // buttonMenuPathBrowse
            // 
            this.buttonMenuPathBrowse.Location = new Point(367, 29);
            this.buttonMenuPathBrowse.Name = "buttonMenuPathBrowse";
            this.buttonMenuPathBrowse.Size = new Size(25, 23);
            this.buttonMenuPathBrowse.TabIndex = 7;
            this.buttonMenuPathBrowse.Text = "...";
            this.buttonMenuPathBrowse.UseVisualStyleBackColor = true;
            this.buttonMenuPathBrowse.Click += new EventHandler(this.ButtonMenuPathBrowseClick);
            // 
            // buttonCheckSifr
            // 
            this.buttonCheckSifr.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonCheckSifr.Enabled = false;
            this.buttonCheckSifr.Location = new Point(590, 315);
            this.buttonCheckSifr.Name = "buttonCheckSifr";
            this.buttonCheckSifr.Size = new Size(89, 23);
            this.buttonCheckSifr.TabIndex = 8;
            this.buttonCheckSifr.Text = "Тест кодов";
            this.buttonCheckSifr.UseVisualStyleBackColor = true;
            this.buttonCheckSifr.Visible = false;
            this.buttonCheckSifr.Click += new EventHandler(this.ButtonCheckSifrClick);
            // 
            // checkBoxReserve
            // 
            this.checkBoxReserve.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.checkBoxReserve.AutoSize = true;
            this.checkBoxReserve.Location = new Point(868, 8);
            this.checkBoxReserve.Name = "checkBoxReserve";
            this.checkBoxReserve.Size = new Size(72, 17);
            this.checkBoxReserve.TabIndex = 10;
            this.checkBoxReserve.Text = "Спецучет";
            this.checkBoxReserve.UseVisualStyleBackColor = true;
            this.checkBoxReserve.CheckedChanged += new EventHandler(this.checkBoxReserve_CheckedChanged);
            // 
            // buttonImportMenu
            // 
            this.buttonImportMenu.Location = new Point(398, 29);
            this.buttonImportMenu.Name = "buttonImportMenu";
            this.buttonImportMenu.Size = new Size(104, 23);
            this.buttonImportMenu.TabIndex = 11;
            this.buttonImportMenu.Text = "Загрузить меню";
            this.buttonImportMenu.UseVisualStyleBackColor = true;
            this.buttonImportMenu.Click += new EventHandler(this.ButtonImportMenuClick);
            // 
            // buttonSettings
            // 
            this.buttonSettings.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonSettings.Location = new Point(946, 4);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new Size(71, 23);
            this.buttonSettings.TabIndex = 12;
            this.buttonSettings.Text = "Настройки";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new EventHandler(this.ButtonSettingsClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(1, 36);
            this.label2.Name = "label2";
            this.label2.Size = new Size(74, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Путь к меню:";
            // 
            // buttonTest
            // 
            this.buttonTest.Location = new Point(526, 5);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new Size(44, 23);
            this.buttonTest.TabIndex = 14;
            this.buttonTest.Text = "Тест";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new EventHandler(this.ButtonTestClick);
            // 
            // buttonImportSales
            // 
            this.buttonImportSales.Location = new Point(398, 5);
            this.buttonImportSales.Name = "buttonImportSales";
            this.buttonImportSales.Size = new Size(124, 23);
            this.buttonImportSales.TabIndex = 15;
            this.buttonImportSales.Text = "Загрузить продажи";
            this.buttonImportSales.UseVisualStyleBackColor = true;
            this.buttonImportSales.Click += new EventHandler(this.ButtonImportSalesClick);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Location = new Point(576, 5);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new Size(60, 23);
            this.buttonDelete.TabIndex = 16;
            this.buttonDelete.Text = "Удалить";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(this.ButtonDeleteClick);
            // 
            // radioButtonSelfSettings
            // 
            this.radioButtonSelfSettings.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.radioButtonSelfSettings.AutoSize = true;
            this.radioButtonSelfSettings.Location = new Point(668, 6);
            this.radioButtonSelfSettings.Name = "radioButtonSelfSettings";
            this.radioButtonSelfSettings.Size = new Size(139, 17);
            this.radioButtonSelfSettings.TabIndex = 17;
            this.radioButtonSelfSettings.Text = "Локальные настройки";
            this.radioButtonSelfSettings.UseVisualStyleBackColor = true;
            this.radioButtonSelfSettings.CheckedChanged += new EventHandler(this.radioButtonSelfSettings_CheckedChanged);
            // 
            // radioButtonIntegrationSettings
            // 
            this.radioButtonIntegrationSettings.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.radioButtonIntegrationSettings.AutoSize = true;
            this.radioButtonIntegrationSettings.Location = new Point(668, 35);
            this.radioButtonIntegrationSettings.Name = "radioButtonIntegrationSettings";
            this.radioButtonIntegrationSettings.Size = new Size(92, 17);
            this.radioButtonIntegrationSettings.TabIndex = 18;
            this.radioButtonIntegrationSettings.Text = "Из Integration";
            this.radioButtonIntegrationSettings.UseVisualStyleBackColor = true;
            this.radioButtonIntegrationSettings.CheckedChanged += new EventHandler(this.radioButtonIntegrationSettings_CheckedChanged);
            // 
            // comboBoxIntegrations
            // 
            this.comboBoxIntegrations.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboBoxIntegrations.FormattingEnabled = true;
            this.comboBoxIntegrations.Location = new Point(779, 33);
            this.comboBoxIntegrations.Name = "comboBoxIntegrations";
            this.comboBoxIntegrations.Size = new Size(238, 21);
            this.comboBoxIntegrations.TabIndex = 20;
            this.comboBoxIntegrations.SelectedIndexChanged += new EventHandler(this.comboBoxIntegrations_SelectedIndexChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1025, 341);
            this.Controls.Add(this.comboBoxIntegrations);
            this.Controls.Add(this.radioButtonIntegrationSettings);
            this.Controls.Add(this.radioButtonSelfSettings);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonImportSales);
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.buttonImportMenu);
            this.Controls.Add(this.checkBoxReserve);
            this.Controls.Add(this.buttonCheckSifr);
            this.Controls.Add(this.buttonMenuPathBrowse);
            this.Controls.Add(this.textBoxMenuPath);
            this.Controls.Add(this.checkBoxByCode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonBrowseSales);
            this.Controls.Add(this.tbBackupPath);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.dataGridView1);
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.Text = "Импорт продаж из R-Keeper в braratroRMS";
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
