/*
 * Turns the menu tables held by RkMenu, each a list of rows keyed by column name, into the
 * RKeeperMenu sent to the server. Dish rows become RKeeperProduct objects, and the cooking place,
 * cost and income tables become SIFR and NAME lists through ConvertTypes. A table that RkMenu did
 * not load comes back empty from GetTable, so its list is empty too.
 */
using System.Collections.Generic;
using System.Linq;
using Resto.StoreHouseInterface.Menu;

namespace Append32Win
{
    /// <summary>
    /// Преобразование таблиц меню R-Keeper в меню для сервера
    /// </summary>
    internal static class MenuAdapter
    {
        /// <summary>
        /// Values are cast straight from object, so numeric columns must arrive boxed as decimal,
        /// because unboxing needs the exact type. That is why the code uses (int)(decimal), which
        /// then drops any fraction, e.g. 101m gives 101. A missing column throws
        /// KeyNotFoundException.
        /// </summary>
        public static RKeeperMenu Convert(RkMenu menu)
        {
            return new RKeeperMenu
            {
                Products = menu.GetTable(RKDbType.Food).Select(row => new RKeeperProduct
                {
                    Sifr = (int)(decimal)row["SIFR"],
                    Code = (string)row["CODE"],
                    Name = (string)row["NAME"],
                    Category = (string)row["CATEG"],
                    Price = (decimal)row["PRICE"],
                    CookingPlaceSifr = (int)(decimal)row["PLACE"],
                    Deleted = (bool)row["DELETED"]
                }).ToList(),
                CookingPlaceTypes = ConvertTypes(menu.GetTable(RKDbType.CookingPlaceTypes)),
                CostTypes = ConvertTypes(menu.GetTable(RKDbType.Cost)),
                IncomeTypes = ConvertTypes(menu.GetTable(RKDbType.Income))
            };
        }

        /// <summary>
        /// Справочник из таблицы SIFR, NAME
        /// </summary>
        private static List<RKeeperType> ConvertTypes(List<Dictionary<string, object>> table)
        {
            // All three lookup tables share the SIFR and NAME columns, and any other column is
            // ignored.
            return table.Select(row => new RKeeperType { Sifr = (int)(decimal)row["SIFR"], Name = (string)row["NAME"] }).ToList();
        }
    }
}
