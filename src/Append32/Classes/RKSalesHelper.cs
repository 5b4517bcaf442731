using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Resto.StoreHouseInterface;

namespace Append32Win
{
    /// <summary>
    /// Поиск папок продаж R-Keeper по маске
    /// </summary>
    internal class RKSalesHelper
    {
        private Regex mask;
        private Dictionary<string, string> folderToDepartment;
        private Dictionary<string, string> folderToConception;

        /// <summary>
        /// Задать маску папок продаж и маппинги папок на коды
        /// </summary>
        /// <param name="salesMask">маска: [DEPARTMENT_ID], [CONCEPTION_ID], [DAY], [MONTH], [YEAR], остальное буквально</param>
        /// <param name="folderToDepartmentMap">маппинг "папка=код;папка=код" на подразделения</param>
        /// <param name="folderToConceptionMap">маппинг "папка=код;папка=код" на концепции</param>
        public void Init(string salesMask, string folderToDepartmentMap, string folderToConceptionMap)
        {
            var pattern = Regex.Replace(Regex.Escape(salesMask.Replace('\\', '/')), @"\\\[(DEPARTMENT_ID|CONCEPTION_ID|DAY|MONTH|YEAR)]",
                m => "(?<" + m.Groups[1].Value + ">" + (m.Groups[1].Value.EndsWith("_ID") ? "[^/]+" : @"\d+") + ")");
            mask = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase);
            folderToDepartment = ParseMap(folderToDepartmentMap);
            folderToConception = ParseMap(folderToConceptionMap);
        }

        /// <summary>
        /// Информация о папке продаж
        /// </summary>
        /// <param name="name">путь папки относительно пути к продажам</param>
        /// <param name="fullPath">полный путь папки</param>
        /// <returns>информация или null, если папка не содержит продаж</returns>
        public SalesDirInfo ParseDirectoryName(string name, string fullPath)
        {
            if (mask == null)
            {
                if (DbfTable.Find(fullPath, "SALES.DBF") == null)
                {
                    return null;
                }

                var rows = DbfTable.Read(fullPath, "SALES.DBF");
                return new SalesDirInfo { SalesDate = rows.Count == 0 ? null : (DateTime?)rows[0]["DATE"] };
            }

            var match = mask.Match(name.Replace('\\', '/'));
            if (!match.Success)
            {
                return null;
            }

            var day = match.Groups["DAY"];
            var month = match.Groups["MONTH"];
            var year = match.Groups["YEAR"];
            return new SalesDirInfo
            {
                DepartmentId = MapFolder(folderToDepartment, match.Groups["DEPARTMENT_ID"]),
                ConceptiontId = MapFolder(folderToConception, match.Groups["CONCEPTION_ID"]),
                SalesDate = day.Success && month.Success && year.Success
                    ? new DateTime(int.Parse(year.Value), int.Parse(month.Value), int.Parse(day.Value))
                    : (DateTime?)null
            };
        }

        /// <summary>
        /// Код по имени папки: из маппинга, иначе само имя
        /// </summary>
        private static string MapFolder(Dictionary<string, string> map, Group folder)
        {
            string code;
            if (!folder.Success)
            {
                return null;
            }

            return map.TryGetValue(folder.Value, out code) ? code : folder.Value;
        }

        /// <summary>
        /// Разобрать маппинг "папка=код;папка=код"
        /// </summary>
        private static Dictionary<string, string> ParseMap(string map)
        {
            return (map ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('='))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
        }
    }
}
