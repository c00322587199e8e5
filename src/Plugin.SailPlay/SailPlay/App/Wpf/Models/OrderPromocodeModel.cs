/*
 * Backs a window for entering, scanning, activating and removing a promocode on an order. The
 * constructor loads the code stored on the order and marks it active when it is non-blank,
 * checking its status without a phone. Keyboard input, scans and the activate button all lead to
 * PromocodeActivate, which toggles activation and writes the code to the order only after the
 * service reports it Active. The _clear flag and the activated flag are shared between the
 * Promocode setter and PromocodeActivate, and any assignment that leaves the activated flag false
 * clears the order's promocode data.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;

using Plugin.SailPlay.App.Wpf.Base;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Представляет модель промокода и бонусов
    /// </summary>
    internal class OrderPromocodeModel : BaseModel
    {
        /// <summary>
        /// Сервис операций
        /// </summary> 
        private readonly IOperationService _operationService;

        /// <summary>
        /// Идентификатор заказа
        /// </summary>
        private readonly Guid _orderId;

        /// <summary>
        /// Менеджер представлений
        /// </summary>
        private readonly IViewManager _viewManager;

        /// <summary>
        /// Обработчик ошибок представления
        /// </summary>
        private readonly Action<Exception> _onError;

        private string _promocode = string.Empty;
        private bool _isPromocodeActivated;
        /// <summary>
        /// Set when a value with a line break arrives, so the following assignment to Promocode
        /// goes through the reset branch.
        /// </summary>
        private bool _clear;
        private string _promocodeTitle;
        private PromocodeHelper.PromocodeStatus _promocodeStatus;

        /// <summary>
        /// This setter and PromocodeTitle raise PropertyChanged on every assignment, even when the
        /// value is the same.
        /// </summary>
        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => _promocodeStatus;
            set
            {
                _promocodeStatus = value;
                OnPropertyChanged(nameof(PromocodeStatus));
            }
        }

        public string PromocodeTitle
        {
            get => _promocodeTitle;
            set
            {
                _promocodeTitle = value;
                OnPropertyChanged(nameof(PromocodeTitle));
            }
        }

        /// <summary>
        /// Промокод
        /// </summary>
        public string Promocode
        {
            get => _promocode;

            set
            {

                // Reset branch: it drops activation, which clears the order's data, and removes
                // the old code text from the new value. Example: held "ABC", incoming "ABCX"
                // stores "X"; with nothing held, the value is discarded.
                if (_clear)
                {
                    IsPromocodeActivated = false;

                    if ((_promocode?.Length ?? 0) > 0)
                    {
                        _promocode = (value ?? "").Replace(_promocode, string.Empty);
                    }

                    _clear = false;
                }
                else if ((value ?? "").Contains("\n"))
                {
                    // The line-break text itself is not stored; activation runs on the code
                    // already held.
                    _clear = true;
                    PromocodeActivate();
                }
                else
                {
                    _promocode = value;
                }

                OnPropertyChanged(nameof(Promocode));
            }
        }

        /// <summary>
        /// Акция применена?
        /// </summary>
        public bool IsPromocodeActivated
        {
            get => _isPromocodeActivated;
            set
            {
                if (_isPromocodeActivated != value)
                {
                    _isPromocodeActivated = value;
                    OnPropertyChanged(nameof(IsPromocodeActivated));
                }

                // Runs on every assignment, so each assignment that leaves the flag false clears
                // the order's promocode data again, even if the flag was already false.
                IOrder order = PluginContext.Operations.GetOrderById(_orderId);

                if (!_isPromocodeActivated)
                {
                    order.ClearPromocodeData(_operationService);
                }
            }
        }

        /// <summary>
        /// Создает экземпляр класса OrderPromocodeModel
        /// </summary>
        public OrderPromocodeModel()
        {
        }

        /// <summary>
        /// Создает экземпляр класса OrderPromocodeModel
        /// </summary>
        /// <param name="orderGuid">Идентификатор заказа</param>
        /// <param name="operationService">Сервис операций</param>
        public OrderPromocodeModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;

            _orderId = orderGuid;
            _viewManager = viewManager;
            _onError = onError;

            PromocodeTitle = CultureHelper.GetCultureString("string_promocode");

            IOrder order = PluginContext.Operations.GetOrderById(orderGuid);
            // This goes through the setter with _clear still false, so a stored code without a
            // line break is kept as is.
            Promocode = order.GetPromocodeData();

            IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
            // Only a non-blank stored code is checked, using the overload without a phone;
            // otherwise the status is None.
            PromocodeStatus = IsPromocodeActivated ? PromocodeHelper.CheckPromocode(Promocode) : PromocodeHelper.PromocodeStatus.None;
        }

        /// <summary>
        /// Показывает клавиатуру ввода акции
        /// </summary>
        public void ShowPromocodeKeyboard()
        {
            try
            {
                // The returned text passes through the setter, so a line break in it starts
                // activation instead of being stored.
                Promocode = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_promo_code"), Promocode, 12);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Активация акции или премиального бонуса
        /// </summary>
        public void PromocodeActivate()
        {
            // When inactive, it checks the code with the order's check-in phone, with blank
            // treated as null, and on Active saves it to the order and switches the title. When
            // already active, it only flips the flag off, which clears the order's data.
            RunLoadingOperation(() =>
               {
                   IOrder order = PluginContext.Operations.GetOrderById(_orderId);

                   if (!IsPromocodeActivated)
                   {
                       string phone = order.GetCheckinData()?.UserPhone;
                       phone = string.IsNullOrWhiteSpace(phone) ? null : phone;

                       SetLoadingMessage(CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));

                       PromocodeStatus = PromocodeHelper.CheckPromocode(Promocode, phone);
                       if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Active)
                       {
                           SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));

                           order.SetPromocodeData(Promocode, _operationService);
                           PromocodeTitle = CultureHelper.GetCultureString("string_promocode_applied");
                       }
                       else
                       {
                           // A non-active result stays in PromocodeStatus and leaves the flag
                           // false, so nothing is saved.
                           return;
                       }
                   }

                   // False becomes true after a successful check; true becomes false when called
                   // on an active code.
                   IsPromocodeActivated = !IsPromocodeActivated;
               });
        }

        /// <summary>
        /// Очищение ввода
        /// </summary>
        public void ClearingInput()
        {
            // Only the text is emptied. Unless _clear is set, activation and the order's stored
            // code are left untouched, unlike RemovePromocode.
            Promocode = string.Empty;
        }

        /// <summary>
        /// Действие перехода на предыдущую форму 
        /// </summary>
        public void GoToBackPopUp()
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, _viewManager, _onError, _operationService));
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Переход на представление заказа
        /// </summary>
        public void ToOrder()
        {
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                ViewModel.Window.Close();
            });
        }

        /// <summary>
        /// Выполнение работ при сканировании кода
        /// </summary>
        /// <param name="value">Отсканированный QR-код</param>
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    // The scanned value is used as the code without validation. If it contains a
                    // line break, the setter already starts activation and the explicit call below
                    // runs again.
                    Promocode = value;
                    PromocodeActivate();
                }
                catch (Exception exception)
                {
                    Serilog.Log.Error(exception, "An attempt to process the scanned value failed with an error: {ErrorMessage}", exception.Message);
                }
            });
        }

        /// <summary>
        /// Удаляет акцию из формы и данные об акции 
        /// </summary>
        public void RemovePromocode()
        {
            // Status returns to Default only if a code was active; the order's data is cleared
            // through the activation setter, not directly.
            if (IsPromocodeActivated)
            {
                IsPromocodeActivated = false;
                PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;
            }

            Promocode = string.Empty;
        }
    }
}
