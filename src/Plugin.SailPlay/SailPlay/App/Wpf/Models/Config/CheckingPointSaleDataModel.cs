using Plugin.SailPlay.App.Wpf.Base;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    /// <summary>
    /// Представляет модель обертки для настройки возможности записи данных о скидках в чек
    /// </summary>
    public class CheckingPointSaleDataModel : BaseModel
    {
        private string _address;

        /// <summary>
        /// Адрес подключения
        /// </summary>
        public string Address
        {
            get => _address;
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address));
                }
            }
        }

        /// <summary>
        /// Создает экземпляр класса CheckingPointSaleDataModel
        /// </summary>
        /// <param name="address">Адрес подключения</param>
        public CheckingPointSaleDataModel(string address)
        {
            // The address is assigned through RunLoadingOperation rather than directly.
            RunLoadingOperation(() =>
            {
                Address = address;
            });
        }

        /// <summary>
        /// Отменить изменения и закрыть представление
        /// </summary>
        internal void Cancel()
        {
            // A false DialogResult tells the caller to discard the edit. The window is closed on
            // its dispatcher thread so this can be called from any thread.
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                ViewModel.Window.DialogResult = false;
                ViewModel.Window.Close();
            });
        }

        /// <summary>
        /// Подтвердить изменения и закрыть представление
        /// </summary>
        internal void Apply()
        {
            // A true DialogResult tells the caller to accept Address.
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                ViewModel.Window.DialogResult = true;
                ViewModel.Window.Close();
            });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
