/*
 * Builds dBase III table files byte by byte so tests can lay out sales and menu folders on disk.
 * Write lays down the table header, one 32-byte descriptor per field and fixed-width text records
 * in code page 866. Sale, Empty and Menu call it with fixed rows, and NewFolder supplies a unique
 * temporary path for them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Append32Win.Tests
{
    /// <summary>
    /// Таблицы R-Keeper для тестов
    /// </summary>
    internal static class Dbf
    {
        /// <summary>
        /// Record length is 1 flag byte plus the field lengths: 1+5+5+8+5+8+10+1+1 = 44 bytes.
        /// </summary>
        public const string Sales = "SESSION N 5, CHECK N 5, DATE D 8, SIFR N 5, QNT N 8 3, SUM N 10 2, DELETED L 1, SPEC L 1";
        /// <summary>
        /// Record length here is 1+5+5+10 = 21 bytes.
        /// </summary>
        public const string PayOuts = "SESSION N 5, SIFR N 5, SUM N 10 2";

        /// <summary>
        /// Записать таблицу dBase III; строка, начатая с "*", помечена удаленной
        /// </summary>
        /// <param name="fields">"ИМЯ тип длина [десятичные]" через запятую</param>
        public static void Write(string folder, string table, string fields, params object[][] rows)
        {
            // Field names and text values are both encoded with this code page, including the
            // Cyrillic menu names.
            var encoding = Encoding.GetEncoding(866);
            // Each definition is split on single spaces into name, type letter, length and
            // optional decimals, so parts must be separated by exactly one space.
            var defs = fields.Split(',').Select(f => f.Trim().Split(' ')).ToList();
            // The leading 1 is the deletion flag byte that starts every record.
            var recordLength = 1 + defs.Sum(d => int.Parse(d[2]));
            // The header holds 32 fixed bytes, 32 bytes per field and one terminator byte; for the
            // 8 Sales fields that is 32+256+1 = 289 bytes.
            var header = new byte[32 + 32 * defs.Count + 1];
            // Version byte 3 marks a dBase III file without memo. The date bytes 1 to 3 are left
            // zero.
            header[0] = 3;
            // The record count is stored at offset 4 as a 4-byte integer, using BitConverter's
            // machine byte order.
            BitConverter.GetBytes(rows.Length).CopyTo(header, 4);
            // Offset 8 holds the header length and offset 10 the record length, each as a 16-bit
            // value.
            BitConverter.GetBytes((short)header.Length).CopyTo(header, 8);
            BitConverter.GetBytes((short)recordLength).CopyTo(header, 10);
            for (var i = 0; i < defs.Count; i++)
            {
                // Inside each descriptor the name starts at byte 0 and the unused name bytes stay
                // zero. The type letter goes at 11, the length at 16 and the decimal count at 17.
                encoding.GetBytes(defs[i][0]).CopyTo(header, 32 + 32 * i);
                header[32 + 32 * i + 11] = (byte)defs[i][1][0];
                header[32 + 32 * i + 16] = byte.Parse(defs[i][2]);
                header[32 + 32 * i + 17] = defs[i].Length > 3 ? byte.Parse(defs[i][3]) : (byte)0;
            }
            // The byte 0x0D ends the list of field descriptors.
            header[header.Length - 1] = 0x0D;

            var data = new StringBuilder();
            foreach (var row in rows)
            {
                // A row with one value more than there are fields is a deleted record. Its first
                // element (the "*") is dropped and the flag byte becomes '*'. For example, the
                // fourth Sale row has 9 values for 8 fields.
                var values = row.Length > defs.Count ? row.Skip(1).ToArray() : row;
                data.Append(row.Length > defs.Count ? '*' : ' ');
                for (var i = 0; i < defs.Count; i++)
                {
                    // A DateTime is written as yyyyMMdd (8 characters, matching D 8) and a bool as
                    // T or F. Other values are formatted with the invariant culture, so decimals
                    // use a dot.
                    var value = values[i] is DateTime ? ((DateTime)values[i]).ToString("yyyyMMdd")
                        : values[i] is bool ? ((bool)values[i] ? "T" : "F")
                        : Convert.ToString(values[i], CultureInfo.InvariantCulture);
                    var length = int.Parse(defs[i][2]);
                    // Numeric fields are right-aligned and the others left-aligned; for example,
                    // 200 in SUM N 10 2 becomes seven spaces followed by 200.
                    data.Append(defs[i][1] == "N" ? value.PadLeft(length) : value.PadRight(length));
                }
            }

            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, table), header.Concat(encoding.GetBytes(data.ToString())).ToArray());
        }

        /// <summary>
        /// Папка продаж: смена session за date с блюдами 101, 102 (удалено из заказа), 103 (спецучет),
        /// записью, помеченной удаленной, и выплатой 30
        /// </summary>
        public static string Sale(string folder, DateTime date, int session = 5)
        {
            // The SUM values are 200, 50, 70 and 10, and the second check is dated one hour later
            // than the others.
            Write(folder, "SALES.DBF", Sales,
                new object[] { session, 1, date, 101, 2, 200, false, false },
                new object[] { session, 2, date.AddHours(1), 102, 1, 50, true, false },
                new object[] { session, 3, date, 103, 1, 70, false, true },
                new object[] { "*", session, 4, date, 999, 1, 10, false, false });
            // The row is session, cost type 7 and sum 30; type 7 is the cost entry that Menu
            // writes to COSTS.DBF.
            Write(folder, "payouts.dbf", PayOuts, new object[] { session, 7, 30 });
            return folder;
        }

        /// <summary>
        /// Папка продаж без строк
        /// </summary>
        public static void Empty(string folder)
        {
            // With no rows the record count is 0, so each file is only a header.
            Write(folder, "SALES.DBF", Sales);
            Write(folder, "PAYOUTS.DBF", PayOuts);
        }

        /// <summary>
        /// Папка меню: блюда 101 (код A101), 102 (без кода), 104 (удалено), места, статьи расходов и доходов
        /// </summary>
        public static string Menu(string folder)
        {
            // PLACE values 1 and 2 point at the two entries of PLACES.DBF.
            Write(folder, "MENU.DBF", "sifr N 5, CODE C 10, NAME C 20, CATEG C 20, PRICE N 10 2, PLACE N 5, DELETED L 1",
                new object[] { 101, "A101", "Борщ", "Супы", 200, 1, false },
                new object[] { 102, "", "Чай", "Напитки", 50, 2, false },
                new object[] { 104, "A104", "Старое", "Архив", 10, 1, true });
            Write(folder, "PLACES.DBF", "SIFR N 5, NAME C 20", new object[] { 1, "Кухня" }, new object[] { 2, "Бар-2" });
            Write(folder, "COSTS.DBF", "SIFR N 5, NAME C 20", new object[] { 7, "Инкассация" });
            Write(folder, "INCOMES.DBF", "SIFR N 5, NAME C 20", new object[] { 9, "Внесение" });
            return folder;
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without dashes. The folder itself is created later by
        /// Write.
        /// </summary>
        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "append32-" + Guid.NewGuid().ToString("N"));
        }
    }
}
