using System;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    /// <summary>
    /// Данные MTS Premium в заказе
    /// </summary>
    public static class OrderMtsExtensions
    {
        /// <summary>
        /// Internal so that BarcodeScannedHelper writes the client id under the same key.
        /// </summary>
        internal const string PremiumClientIdKey = "Mts.PremiumClientId";

        /// <summary>
        /// Возвращает идентификатор клиента MTS Premium или null
        /// </summary>
        public static Guid? GetPremiumClientId(this IOrder order)
        {
            // A stored value that is not a GUID makes Guid.Parse throw FormatException.
            return order.PluginData.TryGetValue(PremiumClientIdKey, out var id) ? Guid.Parse(id) : (Guid?)null;
        }
    }
}
