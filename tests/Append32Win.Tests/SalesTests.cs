/*
 * Covers how sale folders are found, parsed and imported. The main window lists folders by mask
 * and department mapping, RKSalesHelper matches relative paths against a mask, and RKSalesLoader
 * reads sessions from a sale table. The import buttons and double-click then store documents on
 * the server. Sales come from Dbf.Sale with a date and, once, a session number, and UI tests run
 * through Ui so that message boxes are answered and recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Resto.Transfer;
using Xunit;

namespace Append32Win.Tests
{
    public class SalesTests
    {
        private static readonly DateTime Day = new DateTime(2012, 1, 15);

        [Fact]
        public void SalesListFollowsMaskAndMapping()
        {
            var path = Dbf.NewFolder();
            // Folders are created out of the expected order, so the assertion checks the list's
            // own ordering, with folder names 1 and 2 mapped to department codes.
            Dbf.Sale(Path.Combine(path, "1", "10", "16-01-2012"), Day.AddDays(1));
            Dbf.Sale(Path.Combine(path, "1", "10", "15-01-2012"), Day);
            Dbf.Sale(Path.Combine(path, "2", "20", "15-01-2012"), Day);
            Ui.Run(ui =>
            {
                var form = ui.Open(s =>
                {
                    s.SalesPath = path;
                    // Mask tokens name the path parts: a department folder, a conception folder,
                    // then a day-month-year folder name.
                    s.SalesMask = @"[DEPARTMENT_ID]\[CONCEPTION_ID]\[DAY]-[MONTH]-[YEAR]";
                    s.FolderToDepartment = "1=КУХ;2=ВПР";
                });

                Assert.Equal(new[] { "ВПР 20 15.01.2012", "КУХ 10 15.01.2012", "КУХ 10 16.01.2012" },
                    Ui.Get<List<RKeeperSaleInfo>>(form, "sales").Select(s => s.DepartmentId + " " + s.ConceptiontId + " " + s.SalesDate.Value.ToString("dd.MM.yyyy")));
                // One grid row is expected for each listed sale.
                Assert.Equal(3, Ui.Get<DataGridView>(form, "dataGridView1").Rows.Count);
            });
        }

        [Fact]
        public void SalesHelperMatchesWholeMaskOrFindsSalesTable()
        {
            var path = Dbf.NewFolder();
            var sale = Dbf.Sale(Path.Combine(path, "x"), Day);
            var helper = new RKSalesHelper();
            // Without Init, a plain folder name still yields the sale date, while an empty
            // relative path yields null.
            Assert.Equal(Day, helper.ParseDirectoryName("x", sale).SalesDate);
            Assert.Null(helper.ParseDirectoryName("", path));

            // The mask uses / but a path with \ also matches; mapped folder 1 becomes КУХ, while
            // unmapped 7 is kept as it is.
            helper.Init("[DEPARTMENT_ID]/[DAY].[MONTH].[YEAR]", "1=КУХ", null);
            var info = helper.ParseDirectoryName(@"1\15.01.2012", sale);
            Assert.Equal("КУХ " + Day, info.DepartmentId + " " + info.SalesDate);
            Assert.Equal("7", helper.ParseDirectoryName("7/15.01.2012", sale).DepartmentId);
            // A wrong date separator, an extra trailing segment or a missing segment each make the
            // whole match fail and return null.
            Assert.Null(helper.ParseDirectoryName("1/15x01.2012", sale));
            Assert.Null(helper.ParseDirectoryName("1/15.01.2012/2", sale));
            Assert.Null(helper.ParseDirectoryName("1", sale));

            // A mask without date tokens still matches, but SalesDate stays null.
            helper.Init("[DEPARTMENT_ID]", null, null);
            Assert.Null(helper.ParseDirectoryName("1", sale).SalesDate);
        }

        [Fact]
        public void ImportSalesStoresOneDocumentPerCashSessionWithReserveSetting()
        {
            var path = Dbf.NewFolder();
            var sale = Dbf.Sale(Path.Combine(path, "a"), Day);
            Ui.Run(ui =>
            {
                var form = ui.Open(s => s.SalesPath = path);
                Ui.Get<DataGridView>(form, "dataGridView1").Rows[0].Selected = true;
                Ui.Click(form, "ButtonImportSalesClick");

                // Ui answers the confirmation, whose text names the sale path, with Yes and then
                // records the success message.
                Assert.Equal(new[] { "Загрузить продажи " + Environment.NewLine + sale + "?", "Данные успешно проимпортированы" }, ui.Messages);
                var session = Ui.Server().Documents.Single().Session;
                // Without reserve, dish 103 is left out, while dish 102 is kept with its Deleted
                // flag set; the single payout is 30.
                Assert.Equal(new[] { 101, 102 }, session.Items.Select(i => i.DishSifr));
                Assert.True(session.Items[1].Deleted);
                Assert.Equal(30m, session.PayOuts.Single().Sum);

                // Importing again with reserve checked still leaves a single document, which now
                // also holds dish 103.
                Ui.Get<CheckBox>(form, "checkBoxReserve").Checked = true;
                Ui.Click(form, "ButtonImportSalesClick");
                Assert.Equal(new[] { 101, 102, 103 }, Ui.Server().Documents.Single().Session.Items.Select(i => i.DishSifr));
            });
        }

        [Fact]
        public void LoaderTakesDeletedRowsOnlyWhenAskedAndHeadersWithoutItems()
        {
            // The department and conception codes given to the loader are copied into each
            // session.
            var loader = new RKSalesLoader(Dbf.Sale(Dbf.NewFolder(), Day), "КУХ", "10");
            // With both flags false, the one session holds only dish 101, so rows 102 and 103 are
            // skipped.
            var session = loader.Load(false, false).Single();
            Assert.Equal("5 КУХ 10 " + Day, string.Join(" ", session.SessionNumber, session.DepartmentCode, session.ConceptionCode, session.Date));
            Assert.Equal(new[] { 101 }, session.Items.Select(i => i.DishSifr));

            // LoadHeader returns the session without items but keeps its payouts.
            var header = loader.LoadHeader(true).Single();
            Assert.Empty(header.Items);
            Assert.Equal(30m, header.PayOuts.Single().Sum);
        }

        [Fact]
        public void DoubleClickImportsSaleAndFailsWithoutServer()
        {
            var path = Dbf.NewFolder();
            Dbf.Sale(Path.Combine(path, "a"), Day);
            Ui.Run(ui =>
            {
                var form = ui.Open(s => s.SalesPath = path);
                var url = BaseSettings<Settings>.Instance.ServerRmsUrl;
                // With no server address, the import must report an error and leave no data file
                // for the previous address.
                BaseSettings<Settings>.Instance.ServerRmsUrl = null;
                Ui.Click(form, "DataGridView1DoubleClick");
                Assert.Contains("Не задан адрес сервера RMS", ui.Messages.Last());
                Assert.False(File.Exists(RmsServerData.GetFileName(url)));

                // Restoring the address makes the same double-click store exactly one document.
                BaseSettings<Settings>.Instance.ServerRmsUrl = url;
                Ui.Click(form, "DataGridView1DoubleClick");
                Assert.Equal("Данные успешно проимпортированы", ui.Messages.Last());
                Assert.Single(Ui.Server().Documents);
            });
        }

        [Fact]
        public void ImportFormImportsEachSelectedSale()
        {
            var path = Dbf.NewFolder();
            Dbf.Sale(Path.Combine(path, "a"), Day);
            Dbf.Empty(Path.Combine(path, "b"));
            Dbf.Sale(Path.Combine(path, "c"), Day.AddDays(1), 6);
            Ui.Run(ui =>
            {
                var form = ui.Open(s => s.SalesPath = path);
                Ui.Get<DataGridView>(form, "dataGridView1").SelectAll();
                Ui.Click(form, "ButtonImportSalesClick");

                // Messages are joined with newlines, one per selected folder: the empty folder
                // reports no sales and the other two report a load.
                Assert.Equal("Продаж нет\nЗагружено\nЗагружено", ui.Messages.Last());
                // Sessions 5 and 6 come from folders a and c, and sorting keeps the check
                // independent of storage order.
                Assert.Equal(new[] { 5, 6 }, Ui.Server().Documents.Select(d => d.Session.SessionNumber).OrderBy(n => n));
            });
        }
    }
}
