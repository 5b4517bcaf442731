/*
 * Drives the main window's menu import and dish-code check through Ui, using menu folders from
 * Dbf.Menu and one sales folder shared by all tests. Each test saves settings with a fresh server
 * address through Ui.Open and calls private click handlers by name. It then reads the stored
 * products or documents through Ui.Server, and the dialog texts from ui.Messages. Later steps
 * change BaseSettings<Settings>.Instance or form controls between clicks, so each assertion
 * depends on the state left by the step before it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Resto.Transfer;
using Xunit;

namespace Append32Win.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Created once, before any test runs, and filled by the static constructor with one sale
        /// in subfolder a.
        /// </summary>
        private static readonly string SalesPath = Dbf.NewFolder();

        static MenuTests()
        {
            Dbf.Sale(Path.Combine(SalesPath, "a"), new DateTime(2012, 1, 15));
        }

        [Fact]
        public void ImportMenuStoresSoldDishesWithCookingPlaces()
        {
            var menu = Dbf.Menu(Dbf.NewFolder());
            Ui.Run(ui =>
            {
                var form = ui.Open(s =>
                {
                    s.SalesPath = SalesPath;
                    s.MenuPath = menu;
                });
                // The handler is called directly, and the success message is recorded because Ui's
                // timer closes the message box and stores its text.
                Ui.Click(form, "ButtonImportMenuClick");

                Assert.Equal("Данные успешно проимпортированы", ui.Messages.Single());
                var server = Ui.Server();
                // Each product is joined as sifr, code, name, category, price and cooking place,
                // so the double space in the second entry means product 102 has an empty code.
                Assert.Equal(new[] { "101 A101 Борщ Супы 200 Кухня", "102  Чай Напитки 50 Бар-2" },
                    server.Products.Select(p => string.Join(" ", p.Sifr, p.Code, p.Name, p.Category, p.Price, p.CookingPlace)));
                // Besides products, the import must leave exactly one cost type and one income
                // type.
                Assert.Equal("Инкассация", server.CostTypes.Single().Name);
                Assert.Equal("Внесение", server.IncomeTypes.Single().Name);
            });
        }

        [Fact]
        public void MenuImportFollowsSettingsAndReportsMissingTables()
        {
            var menu = Dbf.Menu(Dbf.NewFolder());
            // Deleting the places table is harmless while LoadCookingPlaceFromMenu is false, and
            // it becomes the reported error once that setting is switched on below.
            File.Delete(Path.Combine(menu, "PLACES.DBF"));
            Ui.Run(ui =>
            {
                var form = ui.Open(s =>
                {
                    s.SalesPath = SalesPath;
                    s.MenuPath = menu;
                    s.LoadCookingPlaceFromMenu = false;
                    s.LoadOnlyInSales = false;
                });
                Ui.Click(form, "ButtonImportMenuClick");
                // While cooking places are not taken from the menu, both products get the same
                // one.
                Assert.Equal(new[] { "101 Бар", "102 Бар" }, Ui.Server().Products.Select(p => p.Sifr + " " + p.CookingPlace));

                // The live settings instance is changed rather than re-saved, so the next click
                // sees the change on the same form; dish 104 is expected once deleted entries
                // load.
                BaseSettings<Settings>.Instance.LoadDeleted = true;
                Ui.Click(form, "ButtonImportMenuClick");
                Assert.Contains(104, Ui.Server().Products.Select(p => p.Sifr));

                BaseSettings<Settings>.Instance.LoadCookingPlaceFromMenu = true;
                Ui.Click(form, "ButtonImportMenuClick");
                // The last message must contain the full path of the deleted places table.
                Assert.Contains(Path.Combine(menu, "PLACES.DBF"), ui.Messages.Last());

                // Only the text box is changed, not the settings, so the missing-directory message
                // shows that the handler reads the path from the box.
                Ui.Get<TextBox>(form, "textBoxMenuPath").Text = menu + "-missing";
                Ui.Click(form, "ButtonImportMenuClick");
                Assert.Equal("Не задана директория с меню", ui.Messages.Last());
            });
        }

        [Fact]
        public void CheckAndImportByDishCode()
        {
            var menu = Dbf.Menu(Dbf.NewFolder());
            Ui.Run(ui =>
            {
                var form = ui.Open(s =>
                {
                    s.SalesPath = SalesPath;
                    s.MenuPath = menu;
                    s.Reserve = true;
                });
                Ui.Get<CheckBox>(form, "checkBoxByCode").Checked = true;
                Ui.Click(form, "ButtonCheckSifrClick");
                var report = ui.Messages.Last();
                // InRange requires the warnings heading to sit between the two texts, so the
                // missing dish 103 is listed before the warnings and the missing code of dish 102
                // after the heading.
                Assert.InRange(report.IndexOf("Предупреждения"), report.IndexOf("Блюдо 103 отсутствует в меню"), report.IndexOf("У блюда 102 не задан код"));
                // While the check still finds dish 103 missing, double-click shows that message
                // again and must not create the data file for the configured server.
                Ui.Click(form, "DataGridView1DoubleClick");
                Assert.Contains("Блюдо 103 отсутствует в меню", ui.Messages.Last());
                Assert.False(File.Exists(RmsServerData.GetFileName(BaseSettings<Settings>.Instance.ServerRmsUrl)));

                // With reserve and deleted sales turned off, dish 103 no longer appears, so the
                // check passes and the double-click import stores one document.
                Ui.Get<CheckBox>(form, "checkBoxReserve").Checked = false;
                BaseSettings<Settings>.Instance.ImportDeletedSales = false;
                Ui.Click(form, "ButtonCheckSifrClick");
                Assert.Equal("Данные корректны", ui.Messages.Last());
                Ui.Click(form, "DataGridView1DoubleClick");
                // The stored item carries the menu code of dish 101, which is how import by code
                // fills DishCode.
                Assert.Equal("A101", Ui.Server().Documents.Single().Session.Items.Single().DishCode);
            });
        }
    }
}
