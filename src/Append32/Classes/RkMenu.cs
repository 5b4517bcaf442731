using System.Collections.Generic;

namespace Append32Win
{
    /// <summary>
    /// Таблицы меню R-Keeper
    /// </summary>
    internal enum RKDbType
    {
        Food,
        CookingPlaceTypes,
        Cost,
        Income
    }

    /// <summary>
    /// Меню R-Keeper: прочитанные таблицы папки меню
    /// </summary>
    internal class RkMenu
    {
        /// <summary>
        /// Файлы таблиц меню
        /// </summary>
        private static readonly Dictionary<RKDbType, string> tableFileNames = new Dictionary<RKDbType, string>
        {
            { RKDbType.Food, "MENU.DBF" },
            { RKDbType.CookingPlaceTypes, "PLACES.DBF" },
            { RKDbType.Cost, "COSTS.DBF" },
            { RKDbType.Income, "INCOMES.DBF" }
        };

        private readonly Dictionary<RKDbType, List<Dictionary<string, object>>> tables = new Dictionary<RKDbType, List<Dictionary<string, object>>>();

        /// <summary>
        /// Прочитать таблицы заданных типов из папки меню
        /// </summary>
        public static RkMenu Load(string menuPath, IEnumerable<RKDbType> types)
        {
            var menu = new RkMenu();
            foreach (var type in types)
            {
                menu.tables[type] = DbfTable.Read(menuPath, tableFileNames[type]);
            }

            return menu;
        }

        /// <summary>
        /// Записи таблицы; пусто, если таблица не загружена
        /// </summary>
        public List<Dictionary<string, object>> GetTable(RKDbType type)
        {
            List<Dictionary<string, object>> table;
            return tables.TryGetValue(type, out table) ? table : new List<Dictionary<string, object>>();
        }
    }
}
