/*
 * Dialog for picking modifiers of one group for a product item added in an open edit session;
 * BarcodeScannedHelper shows one per group modifier through ShowDialog, so the modifiers are
 * chosen group by group before the session is submitted. Buttons forward to
 * SelectModifierProductModel, which gets the session and, on accept, the dialog itself.
 */
using System;
using System.Windows;
using Plugin.SailPlay.App.Wpf.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Представление выбора модификаторов продукта
    /// </summary>
    public partial class SelectModifierProductView
    {
        public SelectModifierProductView()
        {
            InitializeComponent();
        }

        private SelectModifierProductModel Model => (SelectModifierProductModel)DataContext;

        /// <summary>
        /// Создает представление выбора модификаторов группы для добавляемого продукта
        /// </summary>
        public static Window Generator(IGroupModifier groupModifier, INewOrderProductItemStub product, IOrder order,
            Action<Exception> onError, IEditSession session, IOperationService operationService)
        {
            return new SelectModifierProductModel(groupModifier, product, order, onError, session, operationService)
                .Bind(new SelectModifierProductView());
        }

        /// <summary>
        /// The clicked element's Tag is passed to the model as it is, untyped.
        /// </summary>
        private void Add(object sender, RoutedEventArgs e) => Model.AddModifier(((FrameworkElement)sender).Tag);

        private void Remove(object sender, RoutedEventArgs e) => Model.RemoveModifier(((FrameworkElement)sender).Tag);

        /// <summary>
        /// Passes null instead of a Tag, unlike Add and Remove.
        /// </summary>
        private void Clear(object sender, RoutedEventArgs e) => Model.ClearModifiers(null);

        /// <summary>
        /// The window itself goes to the model; the ShowDialog call in BarcodeScannedHelper stays
        /// blocked until this window closes.
        /// </summary>
        private void Accept(object sender, RoutedEventArgs e) => Model.AcceptModifierToOrder(this);
    }
}
