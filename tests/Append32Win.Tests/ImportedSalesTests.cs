/*
 * Tests build sales folders with Dbf, open MainForm on them and check several things against the
 * stub server. They check which sales show as imported, including after a restart, and that
 * deleting removes the session's document. They also check how RmsSessionKey matches sessions to
 * server document headers when its flag is true or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Resto.StoreHouseInterface;
using Resto.StoreHouseInterface.Sales;
using Resto.Transfer;
using Xunit;

namespace Append32Win.Tests
{
    public class ImportedSalesTests
    {
        /// <summary>
        /// Folder a is dated on this day and folder b one day later.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2012, 1, 15);

        /// <summary>
        /// Окно с продажами: пустая папка, a (15.01) и b (16.01); a загружена
        /// </summary>
        private static MainForm OpenWithFirstSaleImported(Ui ui)
        {
            var path = Dbf.NewFolder();
            // Folder "0" holds tables with headers only and no rows.
            Dbf.Empty(Path.Combine(path, "0"));
            Dbf.Sale(Path.Combine(path, "a"), Day);
            Dbf.Sale(Path.Combine(path, "b"), Day.AddDays(1));
            var form = ui.Open(s => s.SalesPath = path);
            var grid = Ui.Get<DataGridView>(form, "dataGridView1");
            // Row 1 is selected before the double-click; the summary comment above names folder a
            // as the one imported.
            grid.CurrentCell = grid.Rows[1].Cells[0];
            Ui.Click(form, "DataGridView1DoubleClick");
            return form;
        }

        [Fact]
        public void TestMarksImportedSalesAfterRestart()
        {
            Ui.Run(ui =>
            {
                // A new MainForm stands in for a restart. The stub server reloads its data from
                // the XML file for the server address on every call, so the new form sees the
                // earlier import.
                OpenWithFirstSaleImported(ui).Close();
                var form = new MainForm();
                Ui.Click(form, "ButtonTestClick");

                var sales = Ui.Get<List<RKeeperSaleInfo>>(form, "sales");
                // The expected flags are, in order, the empty folder, a and b; only b is not
                // imported.
                Assert.Equal(new[] { true, true, false }, sales.Select(s => s.Imported));
                Assert.Equal(30m, sales[1].TotalSum);
            });
        }

        [Fact]
        public void DeleteRemovesImportedSessionFromServer()
        {
            Ui.Run(ui =>
            {
                var form = OpenWithFirstSaleImported(ui);
                var grid = Ui.Get<DataGridView>(form, "dataGridView1");
                Ui.Click(form, "ButtonTestClick");
                // Row 2 (folder b) has nothing on the server, so delete is expected to be disabled
                // there and enabled on row 1.
                grid.CurrentCell = grid.Rows[2].Cells[0];
                Assert.False(Ui.Get<Button>(form, "buttonDelete").Enabled);
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Assert.True(Ui.Get<Button>(form, "buttonDelete").Enabled);

                Ui.Click(form, "ButtonDeleteClick");
                Assert.Equal("Кассовая смена удалена", ui.Messages.Last());
                Assert.Empty(Ui.Server().Documents);
                Ui.Click(form, "ButtonTestClick");
                Assert.False(Ui.Get<List<RKeeperSaleInfo>>(form, "sales")[1].Imported);
            });
        }

        [Fact]
        public void SessionKeysTellDepartmentsApartOnlyInChain()
        {
            // A fresh random address names a server file that does not exist yet, so the stub
            // starts from empty data.
            MainForm.InitConnection(new Settings { ServerRmsUrl = "http://rms-" + Guid.NewGuid().ToString("N") });
            var kitchen = new ExternalCafeSession { SessionNumber = 5, Date = Day.AddHours(9), DepartmentCode = "КУХ" };
            var bar = new ExternalCafeSession { SessionNumber = 5, Date = Day.AddHours(20), DepartmentCode = "ВПР" };
            // replaceExisting is false, so a clash would throw. The stub matches documents on
            // department code, date and session number, and these two sessions differ in
            // department, so both are stored.
            TransferServiceClientFactory.ImportService.ImportExternalSalesDataWithMappings(new List<ExternalCafeSession> { kitchen, bar }, false, false).CallSync();

            // With true, the department id of the SalesDirInfo passed in decides which header a
            // key finds: the kitchen session keyed under "ВПР" finds the bar's header.
            var chain = RmsSessionKey.GetDocumentHeaders(true);
            Assert.Equal("ВПР", chain[RmsSessionKey.Create(kitchen, new SalesDirInfo { DepartmentId = "ВПР" }, true)].DepartmentCode);
            Assert.Equal("КУХ", chain[RmsSessionKey.Create(bar, new SalesDirInfo { DepartmentId = "КУХ" }, true)].DepartmentCode);
            // With false, the two sessions with the same number on the same day give one key, so
            // only one header entry remains.
            Assert.True(RmsSessionKey.GetDocumentHeaders(false).ContainsKey(RmsSessionKey.Create(kitchen, new SalesDirInfo(), false)));
            Assert.Single(RmsSessionKey.GetDocumentHeaders(false));
        }
    }
}
