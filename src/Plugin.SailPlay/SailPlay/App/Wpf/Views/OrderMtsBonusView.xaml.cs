/*
 * Window for the OrderMtsBonusModel of one order, offering only scanning, going back and returning
 * to the order. Generator creates and binds the model, so the model is the DataContext and is
 * disposed when the window closes.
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
    /// Представление бонуса MTS Premium для заказа
    /// </summary>
    public partial class OrderMtsBonusView
    {
        public OrderMtsBonusView()
        {
            InitializeComponent();
        }

        private OrderMtsBonusModel Model => (OrderMtsBonusModel)DataContext;

        /// <summary>
        /// Создает представление бонуса MTS Premium для заказа
        /// </summary>
        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            return new OrderMtsBonusModel(orderId, viewManager, onError, operationService).Bind(new OrderMtsBonusView());
        }

        private void OnScannerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter ends one scanned code; the text goes to the model and the box is cleared
                // for the next scan.
                Model.OnBarcodeScanned(((TextBox)sender).Text);
                ((TextBox)sender).Clear();
            }
        }

        private void Back(object sender, RoutedEventArgs e) => Model.GoToBackPopUp();

        private void ToOrder(object sender, RoutedEventArgs e) => Model.ToOrder();
    }
}
