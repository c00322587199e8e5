using System;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Применение отсканированных кодов к заказу
    /// </summary>
    public static class BarcodeScannedHelper
    {
        /// <summary>
        /// Применяет ссылку на бонус MTS Premium: идентификатор клиента и бонусный продукт с модификаторами
        /// </summary>
        /// <returns>Применена ли ссылка</returns>
        public static bool OnBonusLinkScanned(string link, IOrder order, IOperationService os, IViewManager vm)
        {
            // The link is escaped so its own characters stay inside one parameter, e.g. "a?b=1&c"
            // is sent as "a%3Fb%3D1%26c".
            var answer = Main.Request("bonus?link=" + Uri.EscapeDataString(link));
            // An inactive link leaves the order unchanged.
            if (!(bool)answer["active"])
            {
                return false;
            }

            // The client id, the product and its modifiers all go into this one session and are
            // submitted together at the end.
            var session = os.CreateEditSession();
            session.SetOrderPluginData(OrderMtsExtensions.PremiumClientIdKey, (string)answer["clientId"], order);
            var product = os.GetProductById((Guid)answer["productId"]);
            var item = session.AddOrderProductItem(1, product, order);
            // One modal dialog is shown for each group modifier, in turn; each one blocks until
            // closed and adds its choices to the same session.
            foreach (var groupModifier in product.GroupModifiers)
            {
                SelectModifiers(groupModifier, item, order, session, os);
            }

            os.SubmitChanges(session);
            return true;
        }

        /// <summary>
        /// Сохраняет промокод в заказе, если в нем нет MTS Premium
        /// </summary>
        /// <returns>Сохранен ли промокод</returns>
        public static bool OnPromocodeScanned(string promocode, IOrder order, IOperationService os, IViewManager vm)
        {
            // A promocode is not stored in an order that has an MTS Premium client.
            if (order.GetPremiumClientId().HasValue)
            {
                return false;
            }

            order.SetPromocodeData(promocode, os);
            return true;
        }

        /// <summary>
        /// Показывает выбор модификаторов группы для добавляемого продукта
        /// </summary>
        private static void SelectModifiers(IGroupModifier groupModifier, INewOrderProductItemStub item, IOrder order, IEditSession session, IOperationService os)
        {
            PluginContext.ViewSession.ShowDialog(() =>
                SelectModifierProductView.Generator(groupModifier, item, order, e => Log.Error(e, e.Message), session, os));
        }
    }
}
