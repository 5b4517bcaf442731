using System.Collections.Generic;
using Resto.StoreHouseInterface.Sales;

namespace Append32Win
{
    /// <summary>
    /// Загрузка продаж R-Keeper
    /// </summary>
    internal static class ImportFromRKeeper
    {
        /// <summary>
        /// Кассовые смены папки продаж, без концепции
        /// </summary>
        public static List<ExternalCafeSession> LoadSales(string folder, string departmentId, bool reserve, bool importDeleted)
        {
            return new RKSalesLoader(folder, departmentId, null).Load(reserve, importDeleted);
        }
    }
}
