using System.Resources;

namespace Append32Win.Properties
{
    /// <summary>
    /// Строковые ресурсы программы (Resources.resx)
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return resourceManager ?? (resourceManager = new ResourceManager("Append32Win.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        /// <summary>
        /// Вопрос перед загрузкой продаж: "Загрузить продажи {0}?"
        /// </summary>
        internal static string ImportSaleQuestion
        {
            get { return ResourceManager.GetString("ImportSaleQuestion"); }
        }
    }
}
