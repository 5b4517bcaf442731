/*
 * Builds cash sessions from one R-Keeper sales folder by reading SALES.DBF and PAYOUTS.DBF. Both
 * public entry points go through the private Load, which groups sales rows by session number and
 * attaches that session's payouts. Load includes order lines, with deleted ones optional.
 * LoadHeader returns every session with an empty Items list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.StoreHouseInterface.Sales;

namespace Append32Win
{
    /// <summary>
    /// Загрузчик кассовых смен из папки продаж R-Keeper (SALES.DBF, PAYOUTS.DBF)
    /// </summary>
    internal class RKSalesLoader
    {
        private readonly string folder;
        private readonly string departmentId;
        /// <summary>
        /// May be null; ImportFromRKeeper passes null, and callers then set ConceptionCode on the
        /// sessions.
        /// </summary>
        private readonly string conceptionId;

        public RKSalesLoader(string folder, string departmentId, string conceptionId)
        {
            this.folder = folder;
            this.departmentId = departmentId;
            this.conceptionId = conceptionId;
        }

        /// <summary>
        /// Загрузить кассовые смены со строками заказов и выплатами
        /// </summary>
        /// <param name="reserve">загружать чеки спецучета</param>
        /// <param name="importDeleted">загружать удаленные позиции</param>
        public List<ExternalCafeSession> Load(bool reserve, bool importDeleted)
        {
            return Load(reserve, importDeleted, true);
        }

        /// <summary>
        /// Загрузить кассовые смены с выплатами, без строк заказов
        /// </summary>
        /// <param name="reserve">загружать чеки спецучета</param>
        public List<ExternalCafeSession> LoadHeader(bool reserve)
        {
            // With withItems false the Items filter rejects every row, so each session keeps an
            // empty list but still has its payouts.
            return Load(reserve, false, false);
        }

        /// <summary>
        /// Throws FileNotFoundException if either table is missing from the folder.
        /// </summary>
        private List<ExternalCafeSession> Load(bool reserve, bool importDeleted, bool withItems)
        {
            // Payouts are read once and scanned again for each session.
            var payOuts = DbfTable.Read(folder, "PAYOUTS.DBF");
            // Rows with SPEC set are dropped unless reserve is true. A session's Date is the
            // earliest DATE in its group, or DateTime.MinValue if every date is blank. Item rows
            // with DELETED set are skipped unless importDeleted is true, but each kept item still
            // carries its own Deleted flag. Payouts are matched on an equal SESSION number.
            return DbfTable.Read(folder, "SALES.DBF")
                .Where(row => reserve || !(bool)row["SPEC"])
                .GroupBy(row => (int)(decimal)row["SESSION"])
                .Select(session => new ExternalCafeSession
                {
                    SessionNumber = session.Key,
                    Date = session.Min(row => (DateTime?)row["DATE"]).GetValueOrDefault(),
                    DepartmentCode = departmentId,
                    ConceptionCode = conceptionId,
                    Items = session.Where(row => withItems && (importDeleted || !(bool)row["DELETED"]))
                        .Select(row => new ExternalCafeSessionItem
                        {
                            CheckNumber = (int)(decimal)row["CHECK"],
                            DishSifr = (int)(decimal)row["SIFR"],
                            Amount = (decimal)row["QNT"],
                            Sum = (decimal)row["SUM"],
                            Deleted = (bool)row["DELETED"]
                        }).ToList(),
                    PayOuts = payOuts.Where(row => (int)(decimal)row["SESSION"] == session.Key)
                        .Select(row => new ExternalCafeSessionPayOut { CostTypeSifr = (int)(decimal)row["SIFR"], Sum = (decimal)row["SUM"] })
                        .ToList()
                }).ToList();
        }
    }
}
