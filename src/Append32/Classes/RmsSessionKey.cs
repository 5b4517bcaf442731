/*
 * Key used to match locally loaded cash sessions with profit-taking documents already on the
 * server. Create builds a key from a loaded session, and GetDocumentHeaders builds a dictionary of
 * server documents under the same kind of key. Equals and GetHashCode make lookups compare
 * department, day and session number. The department is included only when isChain is true, so
 * both sides must be built with the same isChain value, or no keys will ever match.
 */
using System;
using System.Collections.Generic;
using Resto.Data.Cooperation.Export;
using Resto.StoreHouseInterface;
using Resto.StoreHouseInterface.Sales;
using Resto.Transfer;

namespace Append32Win
{
    /// <summary>
    /// Ключ кассовой смены на сервере: подразделение (только для сети), день, номер смены
    /// </summary>
    internal class RmsSessionKey
    {
        private readonly string departmentCode;
        private readonly DateTime day;
        private readonly int sessionNumber;

        private RmsSessionKey(string departmentCode, DateTime date, int sessionNumber)
        {
            this.departmentCode = departmentCode;
            // The time is dropped, so two timestamps on the same day give equal keys.
            day = date.Date;
            this.sessionNumber = sessionNumber;
        }

        /// <summary>
        /// Ключ кассовой смены продажи
        /// </summary>
        public static RmsSessionKey Create(ExternalCafeSession session, SalesDirInfo sale, bool isChain)
        {
            // The department comes from the folder information, not from session.DepartmentCode.
            return new RmsSessionKey(isChain ? sale.DepartmentId : null, session.Date, session.SessionNumber);
        }

        /// <summary>
        /// Документы кассовых смен сервера по ключам
        /// </summary>
        public static Dictionary<RmsSessionKey, ExternalProfitTaking> GetDocumentHeaders(bool isChain)
        {
            var result = new Dictionary<RmsSessionKey, ExternalProfitTaking>();
            foreach (var document in TransferServiceClientFactory.ExportService.GetExternalProfitTakings().CallSync())
            {
                // A later document with the same key replaces an earlier one.
                result[new RmsSessionKey(isChain ? document.DepartmentCode : null, document.Date, document.SessionNumber)] = document;
            }

            return result;
        }

        public override bool Equals(object obj)
        {
            var other = obj as RmsSessionKey;
            // Two null departments count as equal, which is the case whenever isChain is false.
            return other != null && other.departmentCode == departmentCode && other.day == day && other.sessionNumber == sessionNumber;
        }

        public override int GetHashCode()
        {
            // A null department hashes like an empty string, which keeps the hash consistent with
            // Equals for null departments.
            return (departmentCode ?? string.Empty).GetHashCode() ^ day.GetHashCode() ^ sessionNumber;
        }
    }
}
