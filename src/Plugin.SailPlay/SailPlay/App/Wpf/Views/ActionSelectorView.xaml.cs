/*
 * Window that lets the cashier choose the promo code, MTS Premium bonus or
 * AnonymousPreferencesView for one order; each button replaces this window with the chosen one in
 * the shared view session.
 */
using System;
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Представление выбора действия для заказа
    /// </summary>
    public partial class ActionSelectorView
    {
        /// <summary>
        /// Opens a view from any generator of the shared (order id, view manager, error handler,
        /// operations) shape, filled with the values captured in Generator; ShowView closes this
        /// window before showing the next.
        /// </summary>
        private Action<Func<Guid, IViewManager, Action<Exception>, IOperationService, Window>> _show;

        public ActionSelectorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Создает представление выбора действия для заказа
        /// </summary>
        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            return new ActionSelectorView
            {
                _show = generator => PluginContext.ViewSession.ShowView(() => generator(orderId, viewManager, onError, operationService))
            };
        }

        private void ShowPromocode(object sender, RoutedEventArgs e) => _show(OrderPromocodeView.Generator);

        private void ShowMtsBonus(object sender, RoutedEventArgs e) => _show(OrderMtsBonusView.Generator);

        private void ShowAnonymousPreferences(object sender, RoutedEventArgs e) => _show(AnonymousPreferencesView.Generator);
    }
}
