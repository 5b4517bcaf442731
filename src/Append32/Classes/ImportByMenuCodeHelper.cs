/*
 * Checks R-Keeper sales against the menu and imports them with menu dish codes. Both public
 * methods load cash sessions from the sale folder and a SIFR-to-CODE map from the menu Food table,
 * then pass both to Check. CheckSalesByArticul only reports the problems. ImportByArticul refuses
 * the whole sale if any dish is missing from the menu; otherwise it fills in the conception and
 * dish codes and sends every session in one synchronous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Resto.StoreHouseInterface.Sales;
using Resto.Transfer;

namespace Append32Win
{
    /// <summary>
    /// Проверка и загрузка продаж по кодам блюд меню
    /// </summary>
    internal class ImportByMenuCodeHelper
    {
        /// <summary>
        /// Проверить, что проданные блюда есть в меню и имеют код
        /// </summary>
        /// <param name="errors">блюда, которых нет в меню</param>
        /// <param name="warnings">блюда без кода</param>
        public void CheckSalesByArticul(RKeeperSaleInfo sale, StringBuilder errors, StringBuilder warnings, Settings settings, string conceptionId)
        {
            // The two builders belong to the caller and are only appended to; missing dishes cause
            // no exception here.
            Check(LoadSales(sale, settings), LoadCodes(settings), errors, warnings);
        }

        /// <summary>
        /// Загрузить продажу на сервер с кодами блюд
        /// </summary>
        public void ImportByArticul(RKeeperSaleInfo sale, Settings settings, string conceptionId)
        {
            var sessions = LoadSales(sale, settings);
            var codes = LoadCodes(settings);
            var errors = new StringBuilder();
            // Warnings are thrown away, so dishes with a blank code are still imported.
            Check(sessions, codes, errors, new StringBuilder());
            if (errors.Length > 0)
            {
                // Nothing is sent if even one dish is missing from the menu.
                throw new InvalidOperationException(errors.ToString());
            }

            foreach (var session in sessions)
            {
                session.ConceptionCode = conceptionId;
                // This lookup cannot miss, because Check has already confirmed that every sold
                // SIFR is in codes.
                session.Items.ForEach(item => item.DishCode = codes[item.DishSifr]);
            }

            TransferServiceClientFactory.ImportService.ImportExternalSalesDataWithMappings(sessions, false, true).CallSync();
        }

        private static List<ExternalCafeSession> LoadSales(RKeeperSaleInfo sale, Settings settings)
        {
            return ImportFromRKeeper.LoadSales(sale.FullFolderName, sale.DepartmentId, settings.Reserve, settings.ImportDeletedSales);
        }

        /// <summary>
        /// Коды блюд меню по SIFR
        /// </summary>
        private static Dictionary<int, string> LoadCodes(Settings settings)
        {
            // SIFR is read as a number (decimal) and cast to int. Menu rows that share a SIFR are
            // grouped, and the CODE of the first row is kept.
            return RkMenu.Load(settings.MenuPath, new[] { RKDbType.Food }).GetTable(RKDbType.Food)
                .GroupBy(row => (int)(decimal)row["SIFR"])
                .ToDictionary(dish => dish.Key, dish => (string)dish.First()["CODE"]);
        }

        private static void Check(List<ExternalCafeSession> sessions, Dictionary<int, string> codes, StringBuilder errors, StringBuilder warnings)
        {
            // Each distinct SIFR is reported at most once, however many times it was sold.
            foreach (var sifr in sessions.SelectMany(s => s.Items).Select(item => item.DishSifr).Distinct())
            {
                string code;
                if (!codes.TryGetValue(sifr, out code))
                {
                    errors.AppendLine(string.Format(@"Блюдо {0} отсутствует в меню", sifr));
                }
                else if (string.IsNullOrEmpty(code))
                {
                    warnings.AppendLine(string.Format(@"У блюда {0} не задан код", sifr));
                }
            }
        }
    }
}
