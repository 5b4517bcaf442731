// Заглушка: замена типов обмена платформы Resto (продажи, меню, документы сервера RMS).
using System;
using System.Collections.Generic;

namespace Resto.StoreHouseInterface
{
    /// <summary>
    /// Папка продаж: подразделение, концепция, дата
    /// </summary>
    public class SalesDirInfo
    {
        public SalesDirInfo()
        {
        }

        public SalesDirInfo(SalesDirInfo other)
        {
            DepartmentId = other.DepartmentId;
            ConceptiontId = other.ConceptiontId;
            SalesDate = other.SalesDate;
        }

        public string DepartmentId { get; set; }

        public string ConceptiontId { get; set; }

        public DateTime? SalesDate { get; set; }
    }
}

namespace Resto.StoreHouseInterface.Sales
{
    /// <summary>
    /// Кассовая смена R-Keeper
    /// </summary>
    public class ExternalCafeSession
    {
        public int SessionNumber { get; set; }

        public DateTime Date { get; set; }

        public string DepartmentCode { get; set; }

        public string ConceptionCode { get; set; }

        public List<ExternalCafeSessionItem> Items { get; set; } = new List<ExternalCafeSessionItem>();

        public List<ExternalCafeSessionPayOut> PayOuts { get; set; } = new List<ExternalCafeSessionPayOut>();
    }

    /// <summary>
    /// Строка заказа
    /// </summary>
    public class ExternalCafeSessionItem
    {
        public int CheckNumber { get; set; }

        public int DishSifr { get; set; }

        public string DishCode { get; set; }

        public decimal Amount { get; set; }

        public decimal Sum { get; set; }

        public bool Deleted { get; set; }
    }

    /// <summary>
    /// Выплата из кассы
    /// </summary>
    public class ExternalCafeSessionPayOut
    {
        public int CostTypeSifr { get; set; }

        public decimal? Sum { get; set; }
    }
}

namespace Resto.StoreHouseInterface.Menu
{
    /// <summary>
    /// Меню R-Keeper
    /// </summary>
    public class RKeeperMenu
    {
        public List<RKeeperProduct> Products { get; set; } = new List<RKeeperProduct>();

        public List<RKeeperType> CookingPlaceTypes { get; set; } = new List<RKeeperType>();

        public List<RKeeperType> CostTypes { get; set; } = new List<RKeeperType>();

        public List<RKeeperType> IncomeTypes { get; set; } = new List<RKeeperType>();

        public bool LoadCookingPlaceFromMenu { get; set; }

        public string DefaultCookingPlaceTypeName { get; set; }

        public bool LoadDeleted { get; set; }

        public string Conception { get; set; }
    }

    /// <summary>
    /// Справочник R-Keeper: код и название
    /// </summary>
    public class RKeeperType
    {
        public int Sifr { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Блюдо меню R-Keeper
    /// </summary>
    public class RKeeperProduct : RKeeperType
    {
        public string Code { get; set; }

        public string Category { get; set; }

        public decimal Price { get; set; }

        public int CookingPlaceSifr { get; set; }

        public bool Deleted { get; set; }
    }
}

namespace Resto.Data.Cooperation.Export
{
    /// <summary>
    /// Документ кассовой смены на сервере
    /// </summary>
    public class ExternalProfitTaking
    {
        public Guid? RmsDocumentGuid { get; set; }

        public string DepartmentCode { get; set; }

        public DateTime Date { get; set; }

        public int SessionNumber { get; set; }
    }
}
