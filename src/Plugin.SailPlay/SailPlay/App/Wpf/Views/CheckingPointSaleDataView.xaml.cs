/*
 * Dialog for editing the server address held by a CheckingPointSaleDataModel; Main shows it
 * through ShowDialog and saves the model's Address only when the dialog result is true. Apply and
 * Cancel are left to the model.
 */
using System.Windows;
using Plugin.SailPlay.App.Wpf.Models.Config;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Представление настройки адреса подключения к SailPlay
    /// </summary>
    public partial class CheckingPointSaleDataView
    {
        public CheckingPointSaleDataView()
        {
            InitializeComponent();
        }

        private CheckingPointSaleDataModel Model => (CheckingPointSaleDataModel)DataContext;

        /// <summary>
        /// Создает представление для модели настройки адреса
        /// </summary>
        public static Window Generator(CheckingPointSaleDataModel model)
        {
            return model.Bind(new CheckingPointSaleDataView());
        }

        private void Apply(object sender, RoutedEventArgs e) => Model.Apply();

        private void Cancel(object sender, RoutedEventArgs e) => Model.Cancel();
    }
}
