using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// Данные SailPlay в заказе
    /// </summary>
    public static class OrderSailPlayExtensions
    {
        /// <summary>
        /// These keys are stored in the order's PluginData, so renaming them hides values already
        /// saved in existing orders.
        /// </summary>
        private const string CheckinKey = "SailPlay.Checkin";
        private const string PromocodeKey = "SailPlay.Promocode";

        /// <summary>
        /// Возвращает данные гостя, отмеченного в заказе, или null
        /// </summary>
        public static CheckinData GetCheckinData(this IOrder order)
        {
            // The value is JSON; a missing key gives null, not an empty CheckinData.
            return order.PluginData.TryGetValue(CheckinKey, out var json) ? JsonConvert.DeserializeObject<CheckinData>(json) : null;
        }

        /// <summary>
        /// Возвращает промокод заказа или null
        /// </summary>
        public static string GetPromocodeData(this IOrder order)
        {
            return order.PluginData.TryGetValue(PromocodeKey, out var promocode) ? promocode : null;
        }

        /// <summary>
        /// Сохраняет промокод в заказе; null удаляет его
        /// </summary>
        public static void SetPromocodeData(this IOrder order, string promocode, IOperationService os)
        {
            // Each call opens and submits its own edit session, separate from any other pending
            // edits.
            var session = os.CreateEditSession();
            session.SetOrderPluginData(PromocodeKey, promocode, order);
            os.SubmitChanges(session);
        }

        /// <summary>
        /// Удаляет промокод из заказа
        /// </summary>
        public static void ClearPromocodeData(this IOrder order, IOperationService os)
        {
            order.SetPromocodeData(null, os);
        }
    }

    /// <summary>
    /// Данные гостя, отмеченного в заказе
    /// </summary>
    public class CheckinData
    {
        public string UserPhone { get; set; }
    }
}
