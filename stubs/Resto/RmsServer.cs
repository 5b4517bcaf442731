// Заглушка: замена сервера RMS. Данные сервера хранятся в XML-файле на каждый адрес сервера
// в папке данных приложения, поэтому следующий запуск видит прежние загрузки.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Resto.Common;
using Resto.Data.Cooperation.Export;
using Resto.StoreHouseInterface.Menu;
using Resto.StoreHouseInterface.Sales;

namespace Resto.Transfer
{
    /// <summary>
    /// Клиенты сервисов сервера RMS текущего подключения
    /// </summary>
    public static class TransferServiceClientFactory
    {
        internal static string ServerUrl { get; set; }

        internal static string Login { get; set; }

        public static ImportService ImportService
        {
            get { return new ImportService(); }
        }

        public static ExportService ExportService
        {
            get { return new ExportService(); }
        }
    }

    /// <summary>
    /// Сервис загрузки
    /// </summary>
    public class ImportService
    {
        public ServiceCall<bool> ImportExternalSalesDataWithMappings(List<ExternalCafeSession> sessions, bool checkOnly, bool replaceExisting)
        {
            return RmsServerData.Call(data =>
            {
                foreach (var session in sessions)
                {
                    var same = data.Documents.Where(d => d.Session.DepartmentCode == session.DepartmentCode &&
                        d.Session.Date.Date == session.Date.Date && d.Session.SessionNumber == session.SessionNumber).ToList();
                    if (same.Count > 0 && !replaceExisting)
                    {
                        throw new InvalidOperationException(string.Format(@"Кассовая смена {0} за {1:d} уже загружена", session.SessionNumber, session.Date));
                    }

                    data.Documents.RemoveAll(same.Contains);
                    data.Documents.Add(new RmsDocument { Id = Guid.NewGuid(), Session = session });
                }

                return true;
            }, !checkOnly);
        }

        public ServiceCall<bool> ImportRKeeperMenuAndSales(RKeeperMenu menu, List<ExternalCafeSession> sessions, bool checkOnly)
        {
            return RmsServerData.Call(data =>
            {
                var sold = sessions == null ? null : new HashSet<int>(sessions.SelectMany(s => s.Items).Select(i => i.DishSifr));
                foreach (var product in menu.Products.Where(p => (menu.LoadDeleted || !p.Deleted) && (sold == null || sold.Contains(p.Sifr))))
                {
                    var place = menu.LoadCookingPlaceFromMenu ? menu.CookingPlaceTypes.FirstOrDefault(t => t.Sifr == product.CookingPlaceSifr) : null;
                    data.Products.RemoveAll(p => p.Conception == menu.Conception && p.Sifr == product.Sifr);
                    data.Products.Add(new RmsProduct
                    {
                        Conception = menu.Conception,
                        Sifr = product.Sifr,
                        Code = product.Code,
                        Name = product.Name,
                        Category = product.Category,
                        Price = product.Price,
                        Deleted = product.Deleted,
                        CookingPlace = place != null ? place.Name : menu.DefaultCookingPlaceTypeName
                    });
                }

                data.CostTypes = menu.CostTypes;
                data.IncomeTypes = menu.IncomeTypes;
                return true;
            }, !checkOnly);
        }
    }

    /// <summary>
    /// Сервис выгрузки
    /// </summary>
    public class ExportService
    {
        /// <summary>
        /// Заголовки загруженных документов кассовых смен
        /// </summary>
        public ServiceCall<List<ExternalProfitTaking>> GetExternalProfitTakings()
        {
            return RmsServerData.Call(data => data.Documents.Select(d => new ExternalProfitTaking
            {
                RmsDocumentGuid = d.Id,
                DepartmentCode = d.Session.DepartmentCode,
                Date = d.Session.Date,
                SessionNumber = d.Session.SessionNumber
            }).ToList(), false);
        }

        public ServiceCall<int> DeleteSessions(HashSet<Guid> documentIds)
        {
            return RmsServerData.Call(data => data.Documents.RemoveAll(d => documentIds.Contains(d.Id)), true);
        }
    }

    /// <summary>
    /// Документ кассовой смены на сервере
    /// </summary>
    public class RmsDocument
    {
        public Guid Id { get; set; }

        public ExternalCafeSession Session { get; set; }
    }

    /// <summary>
    /// Блюдо концепции на сервере
    /// </summary>
    public class RmsProduct : RKeeperProduct
    {
        public string Conception { get; set; }

        public string CookingPlace { get; set; }
    }

    /// <summary>
    /// Данные сервера RMS
    /// </summary>
    public class RmsServerData
    {
        public List<RmsDocument> Documents { get; set; } = new List<RmsDocument>();

        public List<RmsProduct> Products { get; set; } = new List<RmsProduct>();

        public List<RKeeperType> CostTypes { get; set; } = new List<RKeeperType>();

        public List<RKeeperType> IncomeTypes { get; set; } = new List<RKeeperType>();

        /// <summary>
        /// Файл данных сервера по адресу
        /// </summary>
        public static string GetFileName(string serverUrl)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RmsServer", Uri.EscapeDataString(serverUrl) + ".xml");
        }

        /// <summary>
        /// Данные сервера по адресу
        /// </summary>
        public static RmsServerData Load(string serverUrl)
        {
            var fileName = GetFileName(serverUrl);
            if (!File.Exists(fileName))
            {
                return new RmsServerData();
            }

            using (var stream = File.OpenRead(fileName))
            {
                return (RmsServerData)new XmlSerializer(typeof(RmsServerData)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Вызов сервера текущего подключения; save: сохранить изменённые данные
        /// </summary>
        internal static ServiceCall<T> Call<T>(Func<RmsServerData, T> work, bool save)
        {
            return new ServiceCall<T>(() =>
            {
                var serverUrl = TransferServiceClientFactory.ServerUrl;
                if (string.IsNullOrEmpty(serverUrl))
                {
                    throw new InvalidOperationException(@"Не задан адрес сервера RMS");
                }

                var data = Load(serverUrl);
                var result = work(data);
                if (save)
                {
                    var fileName = GetFileName(serverUrl);
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    using (var stream = File.Create(fileName))
                    {
                        new XmlSerializer(typeof(RmsServerData)).Serialize(stream, data);
                    }
                }

                return result;
            });
        }
    }
}
