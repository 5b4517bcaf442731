/*
 * Shows a list of sales and imports them one at a time, each row updating its own status. The
 * Shown event starts ImportSale(0). Each call does the loading and server upload in the
 * background, and its completion callback writes the status and then calls ImportSale for the next
 * index. Because of this, at most one sale is in progress at a time, and the Close button is
 * enabled only after the last one finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resto.Transfer;
using Resto.UI.Common.BackgroundTask;

namespace Append32Win
{
    /// <summary>
    /// Загрузка нескольких продаж по одной, с состоянием каждой
    /// </summary>
    internal class ImportForm : Form
    {
        private readonly List<RKeeperSaleInfo> sales;
        private readonly Settings settings;

        public ImportForm(List<RKeeperSaleInfo> sales, Settings settings)
        {
            this.sales = sales;
            this.settings = settings;
            InitializeComponent();
            foreach (var sale in sales)
            {
                // Row order follows the sales order, so ImportSale can find a sale's status cell
                // by the same index.
                listViewSales.Items.Add(new ListViewItem(new[] { sale.ToString(), @"Ожидает" }));
            }
        }

        private void ImportFormShown(object sender, EventArgs e)
        {
            ImportSale(0);
        }

        /// <summary>
        /// Загрузить продажу с номером index вне потока интерфейса, затем следующую
        /// </summary>
        private void ImportSale(int index)
        {
            // Reached after every sale has been processed, including failed ones.
            if (index == sales.Count)
            {
                buttonClose.Enabled = true;
                return;
            }

            var sale = sales[index];
            var status = listViewSales.Items[index].SubItems[1];
            status.Text = @"Загрузка...";
            // Captured by both lambdas, so the callback can tell "no sales" apart from "loaded".
            var sessionCount = 0;
            BackgroundTaskRunner.Run(this, () =>
            {
                // The connection is set up inside the background work for each sale.
                MainForm.InitConnection(settings);
                var exportCafeSessions = ImportFromRKeeper.LoadSales(sale.FullFolderName, sale.DepartmentId, settings.Reserve, settings.ImportDeletedSales);
                // The loader leaves the conception empty, so it is taken from the folder
                // information here.
                exportCafeSessions.ForEach(s => s.ConceptionCode = sale.ConceptiontId);
                sessionCount = exportCafeSessions.Count;
                // An empty sale makes no server call.
                if (sessionCount > 0)
                {
                    TransferServiceClientFactory.ImportService.ImportExternalSalesDataWithMappings(exportCafeSessions, false, true).CallSync();
                }
            }, error =>
            {
                // An error is shown in the row and does not stop the remaining sales.
                status.Text = error != null ? @"Ошибка: " + error.Message : sessionCount == 0 ? @"Продаж нет" : @"Загружено";
                ImportSale(index + 1);
            });
        }

        private ListView listViewSales;
        private ColumnHeader columnSale;
        private ColumnHeader columnStatus;
        private Button buttonClose;

        private void InitializeComponent()
        {
            this.listViewSales = new ListView();
            this.columnSale = new ColumnHeader();
            this.columnStatus = new ColumnHeader();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // 
            // listViewSales
            // 
            this.listViewSales.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listViewSales.Columns.AddRange(new[] { this.columnSale, this.columnStatus });
            this.listViewSales.Location = new Point(4, 4);
            this.listViewSales.Name = "listViewSales";
            this.listViewSales.Size = new Size(576, 300);
            this.listViewSales.TabIndex = 0;
            this.listViewSales.View = View.Details;
            // 
            // columnSale
            // 
            this.columnSale.Text = "Продажа";
            this.columnSale.Width = 350;
            // 
            // columnStatus
            // 
            this.columnStatus.Text = "Состояние";
            this.columnStatus.Width = 200;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.DialogResult = DialogResult.OK;
            this.buttonClose.Enabled = false;
            this.buttonClose.Location = new Point(505, 310);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Закрыть";
            // 
            // ImportForm
            // 
            this.ClientSize = new Size(584, 341);
            this.Controls.Add(this.listViewSales);
            this.Controls.Add(this.buttonClose);
            this.Name = "ImportForm";
            this.ShowIcon = false;
            this.Text = "Загрузка продаж";
            this.Shown += new EventHandler(this.ImportFormShown);
            this.ResumeLayout(false);
        }
    }
}
