/*
 * Reads dBase III table files into lists of rows, each row a dictionary from field name to typed
 * value. Find locates a table file by name, ignoring case. Read loads the whole file into memory,
 * takes the record count and sizes from the header, and builds the field list from the
 * descriptors. It then cuts each non-deleted fixed-length record into fields and hands each
 * trimmed text to Parse, which converts it by its type letter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Append32Win
{
    /// <summary>
    /// Чтение таблиц dBase III (.DBF) R-Keeper: поля C, N, D и L, текст в кодировке 866
    /// </summary>
    internal static class DbfTable
    {
        /// <summary>
        /// Найти файл таблицы в папке без учета регистра имени
        /// </summary>
        /// <returns>путь к файлу или null</returns>
        public static string Find(string folder, string tableFileName)
        {
            // Only the file-name part is compared, so "sales.dbf" matches "SALES.DBF"; the first
            // match in GetFiles order wins, otherwise null.
            return Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), tableFileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Прочитать записи таблицы, кроме помеченных удаленными
        /// </summary>
        /// <returns>записи: имя поля (без учета регистра) - значение</returns>
        public static List<Dictionary<string, object>> Read(string folder, string tableFileName)
        {
            var fileName = Find(folder, tableFileName);
            if (fileName == null)
            {
                // Raised here so the message shows the folder that was searched.
                throw new FileNotFoundException(@"Не найдена таблица " + Path.Combine(folder, tableFileName), tableFileName);
            }

            var encoding = Encoding.GetEncoding(866);
            var data = File.ReadAllBytes(fileName);
            // Header layout: record count at byte 4, header length at 8, record length at 10.
            var count = BitConverter.ToInt32(data, 4);
            var headerLength = BitConverter.ToInt16(data, 8);
            var recordLength = BitConverter.ToInt16(data, 10);

            var fields = new List<Tuple<string, char, int, int>>();
            var offset = 1;
            // Descriptors are 32 bytes each, from byte 32 up to the 0x0D terminator. Offsets start
            // at 1 because byte 0 of a record is the deletion flag, so fields of lengths 10 and 5
            // get offsets 1 and 11.
            for (var pos = 32; data[pos] != 0x0D; pos += 32)
            {
                fields.Add(Tuple.Create(encoding.GetString(data, pos, 11).TrimEnd('\0', ' '), (char)data[pos + 11], offset, (int)data[pos + 16]));
                offset += data[pos + 16];
            }

            var rows = new List<Dictionary<string, object>>();
            for (var i = 0; i < count; i++)
            {
                // With a header of 97 bytes and records of 16 bytes, record 2 starts at 97 + 2 ×
                // 16 = 129.
                var start = headerLength + i * recordLength;
                // A '*' flag marks a deleted record, so fewer rows than the header count can come
                // back.
                if (data[start] == '*')
                {
                    continue;
                }

                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var field in fields)
                {
                    // Blank padding is trimmed from both ends, so an all-blank field reaches Parse
                    // as an empty string.
                    row[field.Item1] = Parse(field.Item2, encoding.GetString(data, start + field.Item3, field.Item4).Trim());
                }
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Значение поля по его типу
        /// </summary>
        private static object Parse(char type, string text)
        {
            switch (type)
            {
                case 'N':
                    // An empty number becomes 0; other text is parsed with '.' as the decimal
                    // point and throws FormatException if it is not a number.
                    return text.Length == 0 ? 0m : decimal.Parse(text, CultureInfo.InvariantCulture);
                case 'D':
                    // An empty date becomes a null DateTime?, so callers must cast to DateTime?
                    // rather than DateTime.
                    return text.Length == 0 ? (DateTime?)null : DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                case 'L':
                    // True only for a single T, t, Y or Y; an empty value or any other character
                    // gives false.
                    return text.Length == 1 && "TtYy".Contains(text);
                default:
                    return text;
            }
        }
    }
}
