/*
 * Window for the OrderPromocodeModel of one order: a code is entered by scanner or on-screen
 * keyboard, then activated, cleared or removed, and each action is handed to the model. Unlike
 * AnonymousPreferencesView, Generator only binds the model and subscribes to none of its changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Plugin.SailPlay.App.Wpf.Models;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Представление промокода заказа
    /// </summary>
    public partial class OrderPromocodeView
    {
        public OrderPromocodeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the model set by Bind, so the handlers work only on windows built through
        /// Generator.
        /// </summary>
        private OrderPromocodeModel Model => (OrderPromocodeModel)DataContext;

        /// <summary>
        /// Создает представление промокода заказа
        /// </summary>
        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            return new OrderPromocodeModel(orderId, viewManager, onError, operationService).Bind(new OrderPromocodeView());
        }

        private void OnScannerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter ends one scanned code; the box is cleared after the model gets the text,
                // so consecutive scans don't run together.
                Model.OnBarcodeScanned(((TextBox)sender).Text);
                ((TextBox)sender).Clear();
            }
        }

        private void ShowKeyboard(object sender, RoutedEventArgs e) => Model.ShowPromocodeKeyboard();

        private void Activate(object sender, RoutedEventArgs e) => Model.PromocodeActivate();

        private void Clear(object sender, RoutedEventArgs e) => Model.ClearingInput();

        private void Remove(object sender, RoutedEventArgs e) => Model.RemovePromocode();

        private void Back(object sender, RoutedEventArgs e) => Model.GoToBackPopUp();

        private void ToOrder(object sender, RoutedEventArgs e) => Model.ToOrder();
    }
}
