/*
 * Wraps a SalesDirInfo together with the full folder path it was read from, an imported flag and a
 * total sum, and converts to a string as that path.
 */
using Resto.StoreHouseInterface;

namespace Append32Win
{
    /// <summary>
    /// Информация о продажах
    /// </summary>
    internal class RKeeperSaleInfo: SalesDirInfo
    {
        public string FullFolderName { get; set; }

        public bool Imported { get; set; }

        public decimal TotalSum { get; set; }

        public RKeeperSaleInfo(SalesDirInfo dirInfo, string fullFolderName)
            : base(dirInfo)
        {
            FullFolderName = fullFolderName;
        }

        public override string ToString()
        {
            return FullFolderName;
        }
    }
}
