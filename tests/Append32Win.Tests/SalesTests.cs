using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Append32Win.Tests
{
    public class SalesTests
    {
        [Fact]
        public void ImportSalesStoresOneDocumentPerCashSession()
        {
            var path = Dbf.NewFolder();
            var sale = Dbf.Sale(Path.Combine(path, "a"), new DateTime(2012, 1, 15));
            Ui.Run(ui =>
            {
                var form = ui.Open(s => s.SalesPath = path);
                var grid = Ui.Get<DataGridView>(form, "dataGridView1");
                grid.Rows[0].Selected = true;
                Ui.Click(form, "ButtonImportSalesClick");

                Assert.Equal(new[] { "Загрузить продажи " + Environment.NewLine + sale + "?", "Данные успешно проимпортированы" }, ui.Messages);
                var session = Ui.Server().Documents.Single().Session;
                Assert.Equal(new[] { 101, 102 }, session.Items.Select(i => i.DishSifr));
                Assert.True(session.Items[1].Deleted);
                Assert.Equal(30m, session.PayOuts.Single().Sum);
            });
        }
    }
}
