/*
 * Window for the AnonymousPreferencesModel of one order: clicks and scanner input go straight to
 * the model, and the Activate and Continue buttons are enabled from the model's own checks.
 * Generator binds the model, making it the DataContext that Model reads, and re-evaluates the
 * buttons after every property change.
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
    /// Представление подарочного предложения для анонимного заказа
    /// </summary>
    public partial class AnonymousPreferencesView
    {
        public AnonymousPreferencesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Valid only after Bind has set the DataContext; before that it is null and every handler
        /// would throw.
        /// </summary>
        private AnonymousPreferencesModel Model => (AnonymousPreferencesModel)DataContext;

        /// <summary>
        /// Создает представление подарочного предложения для анонимного заказа
        /// </summary>
        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            var model = new AnonymousPreferencesModel(orderId, viewManager, onError, operationService);
            var view = new AnonymousPreferencesView();
            model.Bind(view);
            // Notices can come from a pool thread during a loading operation, so the update is
            // marshalled to the window's thread, and Invoke blocks the notifying thread until the
            // buttons are set.
            model.PropertyChanged += (sender, e) => view.Dispatcher.Invoke(view.UpdateButtons);
            // Sets the starting state, since no property change has fired yet.
            view.UpdateButtons();
            return view;
        }

        private void UpdateButtons()
        {
            ActivateButton.IsEnabled = Model.CanPromocodeActivate();
            ContinueButton.IsEnabled = Model.CanContinue();
        }

        private void OnScannerKeyDown(object sender, KeyEventArgs e)
        {
            // The scanner types into a text box, and Enter ends one code; the text goes to the
            // model and the box is cleared so the next scan starts empty.
            if (e.Key == Key.Enter)
            {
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
