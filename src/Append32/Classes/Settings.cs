/*
 * Holds one plugin's import options as a serializable object, grouped by category for a property
 * grid. The constructor sets menu and sales defaults. Members marked Browsable(false) are hidden
 * from the grid but still have public setters. SettingsLoader fills most of them from the
 * integration server file. PluginNumber is excluded from XML.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Resto.Transfer;

namespace Append32Win
{
    /// <summary>
    /// Настройки
    /// </summary>
    [Serializable]
    public class Settings : BaseSettings<Settings>
    {
        /// <summary>
        /// Категория продажи
        /// </summary>
        private const string SalesCategory = "2. Продажи";

        /// <summary>
        /// Категория меню
        /// </summary>
        private const string MenuCategory = "3. Загрузка меню";

        /// <summary>
        /// Инициализировать настройки
        /// </summary>
        public static void Initialize()
        {
            // Passes the base class the file name Append32Win.xml and the string Append32; what is
            // done with them is decided by BaseSettings.
            Initialize("Append32Win.xml", "Append32");
        }

        /// <summary>
        /// These defaults hold only for objects that are not then filled by SettingsLoader. The
        /// loader turns each missing boolean attribute into false, except importDeletedSales, so
        /// there LoadCookingPlaceFromMenu and MarkDeletedNotInMenu-style true defaults do not
        /// survive. String settings without a default, such as SalesMask, stay null.
        /// </summary>
        public Settings()
        {
            DontRenameCategoryNames = true;
            LoadCookingPlaceFromMenu = true;
            ReAssigneCookingPlace = false;
            LoadDeleted = false;
            MarkDeletedNotInMenu = true;
            LoadOnlyInSales = true;
            DefaultCookingPlaceName = "Бар";
            ImportDeletedSales = true;
        }

        /// <summary>
        /// No DisplayName is given, so the grid shows the property name itself; the same holds for
        /// the two mapping properties below.
        /// </summary>
        [Category(SalesCategory)]
        [Description(@"Маска инормации о продажах. Может содержать дату продаж и код подразделения. Пример: [DEPARTMENT_ID]\[CONCEPTION_ID]\[DAY]-[MONTH]-[YEAR]")]
        public string SalesMask { get; set; }

        [Category(SalesCategory)]
        [Description("Маппинг названий папок на код подразделения в iiko" +
                     "Используется если маска SalesMask содержит подразделение. Пример: 1=КУХ;2=ВПР")]
        public string FolderToDepartment { get; set; }

        [Category(SalesCategory)]
        [Description("Маппинг названий папок на код концепции в iiko" +
                     "Используется если маска SalesMask содержит концепцию. Пример: 1=КУХ;2=ВПР")]
        public string FolderToConception { get; set; }

        [Category(MenuCategory)]
        [DisplayName("Не переиемновывать названия категорий")]
        [Description("Не переиемновывать названия категорий")]
        public bool DontRenameCategoryNames { get; set; }

        /// <summary>
        /// The name is used as it stands; the flag chooses between assigning cooking places to all
        /// dishes and to new positions only.
        /// </summary>
        [Category(MenuCategory)]
        [DisplayName("Переназначать места приготовления")]
        [Description("true = При привязке мест приготовления из Кипера, для всех блюд назначать места приговления. false - только для новых позиций")]
        public bool ReAssigneCookingPlace { get; set; }

        [Category(MenuCategory)]
        [DisplayName("Места приготовлений из меню")]
        [Description("Загружать места приготовлений из меню")]
        public bool LoadCookingPlaceFromMenu { get; set; }

        [Category(MenuCategory)]
        [DisplayName("Место приготовления")]
        [Description("Место приготовления по умолчанию")]
        public string DefaultCookingPlaceName { get; set; }

        [Category(MenuCategory)]
        [DisplayName("Загружать удаленные позиции")]
        [Description("Загружать удаленные позиции")]
        public bool LoadDeleted { get; set; }

        [Category(MenuCategory)]
        [DisplayName("Помечать удаленными")]
        [Description("Помечать удаленными, не входящие в меню")]
        public bool MarkDeletedNotInMenu { get; set; }

        [Category(MenuCategory)]
        [DisplayName("Загружать только позиции входящие в продажи")]
        [Description("Загружать только позиции входящие в продажи")]
        public bool LoadOnlyInSales { get; set; }

        /// <summary>
        /// Hidden from the grid but still serialized; SettingsLoader fills it from the ordersPath
        /// attribute.
        /// </summary>
        [Browsable(false)]
        public string SalesPath { get; set; }

        /// <summary>
        /// Hidden from the grid; SettingsLoader fills it from the menuPath attribute.
        /// </summary>
        [Browsable(false)]
        public string MenuPath { get; set; }

        /// <summary>
        /// Hidden from the grid; SettingsLoader reads it from the reserve attribute, and it becomes
        /// false when that attribute is missing.
        /// </summary>
        [Browsable(false)]
        public bool Reserve { get; set; }

        /// <summary>
        /// Shares its DisplayName with LoadDeleted, but it sits in the sales category and applies
        /// to deleted positions in a shift rather than in the menu.
        /// </summary>
        [Category(SalesCategory)]
        [DisplayName("Загружать удаленные позиции")]
        [Description("Загружать удаленные позиции в смене")]
        public bool ImportDeletedSales { get; set; }

        [Browsable(false)]
        public string IntegrationSettingsUrl { get; set; }

        /// <summary>
        /// XmlIgnore keeps it out of the saved XML. SettingsLoader sets it to the 1-based position
        /// of the plugin element it came from.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public int PluginNumber { get; set; }

        /// <summary>
        /// For example, the second plugin shows as "2: " followed by its server address, or just
        /// "2: " if the address is null.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}", PluginNumber, ServerRmsUrl);
        }
    }
}
