/*
 * Backs a window where a promocode or a premium bonus link can be applied to an order. It holds
 * the typed code, the code's check status and one notification, and writes the code to the order
 * or clears it there. The constructor resets the notification, wipes stored promocode data if the
 * order has a premium client id, and only then loads the stored code, so the loaded state reflects
 * that reset. Typing, the on-screen keyboard and scans all end in the Promocode setter,
 * PromocodeActivate or RemovePromocode. These share the _clear flag and the activated flag, and
 * any assignment that leaves the activated flag false also clears promocode data on the order.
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
using Plugin.SailPlay.App.Wpf.Controls.NotificationBar;

using PromocodeStatus = Plugin.SailPlay.App.Helpers.PromocodeHelper.PromocodeStatus;
using PromocodeHelper = Plugin.SailPlay.App.Helpers.PromocodeHelper;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Представляет модель подарочного предложения для анонимного заказа
    /// </summary>
    internal class AnonymousPreferencesModel : BaseModel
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
        /// Set when a value containing a line break arrives, so that the next assignment to
        /// Promocode takes the reset branch instead of a plain store.
        /// </summary>
        private bool _clear;
        private PromocodeStatus _promocodeStatus;
        private NotificationType _notificationType;
        private string _notificationTitle;
        private string _notificationText;

        public PromocodeStatus PromocodeStatus
        {
            get => _promocodeStatus;
            set
            {
                if (_promocodeStatus != value)
                {
                    _promocodeStatus = value;
                    OnPropertyChanged(nameof(PromocodeStatus));
                }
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

                // Reset branch after a line-break activation: it drops activation, which clears
                // the order's promocode data through the IsPromocodeActivated setter, and keeps
                // only the new text. Example: held "ABC", incoming "ABCX" stores "X".
                if (_clear)
                {
                    IsPromocodeActivated = false;

                    if ((_promocode?.Length ?? 0) > 0)
                    {
                        // Only runs when something was held; if _promocode is empty, the incoming
                        // value is discarded and the field stays empty.
                        _promocode = (value ?? "").Replace(_promocode, string.Empty);
                    }

                    _clear = false;
                }
                else if ((value ?? "").Contains("\n"))
                {
                    // The incoming text is not stored; activation runs on the code already held,
                    // and the flag routes the following assignment into the reset branch.
                    _clear = true;
                    PromocodeActivate();
                }
                else
                {
                    _promocode = value;
                }

                // Raised in every branch, even when the stored text did not change.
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

                // Runs on every assignment, not only on changes, so each assignment that leaves
                // the flag false clears promocode data on the order again.
                IOrder order = PluginContext.Operations.GetOrderById(_orderId);

                if (!_isPromocodeActivated)
                {
                    order.ClearPromocodeData(_operationService);
                }
            }
        }

        public NotificationType NotificationType
        {
            get => _notificationType;
            set
            {
                if (_notificationType != value)
                {
                    _notificationType = value;
                    OnPropertyChanged(nameof(NotificationType));
                }
            }
        }

        public string NotificationTitle
        {
            get => _notificationTitle;
            set
            {
                if (_notificationTitle != value)
                {
                    _notificationTitle = value;
                    OnPropertyChanged(nameof(NotificationTitle));
                }
            }
        }

        public string NotificationText
        {
            get => _notificationText;
            set
            {
                if (_notificationText != value)
                {
                    _notificationText = value;
                    OnPropertyChanged(nameof(NotificationText));
                }
            }
        }

        /// <summary>
        /// Создает экземпляр класса AnonymousPreferencesModel
        /// </summary>
        public AnonymousPreferencesModel()
        {
        }

        /// <summary>
        /// Создает экземпляр класса AnonymousPreferencesModel
        /// </summary>
        /// <param name="orderGuid">Идентификатор заказа</param>
        /// <param name="operationService">Сервис операций</param>
        public AnonymousPreferencesModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;

            _orderId = orderGuid;
            _viewManager = viewManager;
            _onError = onError;

            // The same order is passed to both checks, and the premium check runs first so that
            // any promocode it wipes is not loaded back.
            IOrder order = PluginContext.Operations.GetOrderById(orderGuid);

            AddNoneNotification();

            CheckOrderMtsPremium(order);
            CheckOrderPromocode(order);
        }

        /// <summary>
        /// Показывает клавиатуру ввода акции
        /// </summary>
        public void ShowPromocodeKeyboard()
        {
            try
            {
                // The result goes through the Promocode setter, so returned text containing a line
                // break starts activation instead of being stored. Errors are logged only; the
                // window stays as it was.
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
            // Works as a toggle. When inactive, it checks the code with the service and activates
            // it only if the status is Active. When already active, it just flips the flag to
            // false, which clears the order's data through the setter.
            RunLoadingOperation(() =>
            {
                IOrder order = PluginContext.Operations.GetOrderById(_orderId);

                if (!IsPromocodeActivated)
                {
                    string phone = order.GetCheckinData()?.UserPhone;
                    // A blank phone is passed to the check as null rather than as whitespace.
                    phone = string.IsNullOrWhiteSpace(phone) ? null : phone;

                    SetLoadingMessage(CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));

                    // The status is stored before the branch, so a non-active result stays visible
                    // to bindings and to CanPromocodeActivate.
                    PromocodeStatus = PromocodeHelper.CheckPromocode(Promocode, phone);
                    if (PromocodeStatus == PromocodeStatus.Active)
                    {
                        SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));

                        order.SetPromocodeData(Promocode, _operationService);
                        AddInformationNotification("Промокод был применен");
                    }
                    else
                    {
                        // Leaves the flag false, so a rejected code is neither saved nor toggled.
                        return;
                    }
                }

                // After a successful check this flips false to true; if the code was already
                // active, it flips to false, which clears it on the order.
                IsPromocodeActivated = !IsPromocodeActivated;
            });
        }

        /// <summary>
        /// Очищение ввода 
        /// </summary>
        public void ClearingInput()
        {
            // Delegates to RemovePromocode, so clearing the input also resets the order's
            // promocode data and the status, not only the text.
            RemovePromocode();
        }

        /// <summary>
        /// Действие перехода на предыдущую форму 
        /// </summary>
        public void GoToBackPopUp()
        {
            try
            {
                // Goes back to the action selector for the same order and passes on the same
                // dependencies; failures are logged, and _onError is not called here.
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
            // Dispatcher.Invoke runs the close on the window's own thread, which WPF requires when
            // the caller is on another thread.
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
                    IOrder order = PluginContext.Operations.GetOrderById(_orderId);

                    // A bonus link is tried first; a value that passes that validator is never
                    // treated as a promocode.
                    bool isValidBonusLink = new BonusLinkValidator().Validate(value).IsValid;
                    if (isValidBonusLink)
                    {
                        bool isBonusLinkApplied = BarcodeScannedHelper.OnBonusLinkScanned(value, order, _operationService, _viewManager);
                        if (isBonusLinkApplied)
                        {
                            AddInformationNotification("MTS Premium успешно применен");

                            RemovePromocode();
                            // Must come after RemovePromocode, because that method reassigns the
                            // status through CheckOrderPromocode. Disabled also makes
                            // CanPromocodeActivate false.
                            PromocodeStatus = PromocodeStatus.Disabled;
                        }
                        else
                        {
                            AddErrorNotification("Подписка MTS Premium не активна");
                        }
                    }
                    else
                    {
                        // Unlike PromocodeActivate, a blank phone is not turned into null before
                        // it reaches the validator.
                        string phone = order.GetCheckinData()?.UserPhone;

                        PromocodeValidator promocodeValidator = new PromocodeValidator(phone);
                        // A value that fails both validators is ignored without any notification.
                        bool isValidPromocode = promocodeValidator.Validate(value).IsValid;

                        if (isValidPromocode)
                        {
                            bool isPromocodeApplied = BarcodeScannedHelper.OnPromocodeScanned(value, order, _operationService, _viewManager);

                            if (isPromocodeApplied)
                            {
                                // The code the helper stored on the order is read back through the
                                // setter, and PromocodeActivate then checks it again and marks it
                                // active.
                                Promocode = order.GetPromocodeData();
                                PromocodeActivate();
                                AddInformationNotification("Промокод был применен");
                            }
                            else
                            {
                                RemovePromocode();
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Errors are only logged; the notification keeps whatever it last showed.
                    Serilog.Log.Error(exception, "An attempt to process the scanned value failed with an error: {ErrorMessage}", exception.Message);
                }
            });
        }

        /// <summary>
        /// Удаляет акцию из формы и данные об акции 
        /// </summary>
        public void RemovePromocode()
        {
            // Status returns to Default only if a code was active; setting the flag false also
            // clears the order's data.
            if (IsPromocodeActivated)
            {
                IsPromocodeActivated = false;
                PromocodeStatus = PromocodeStatus.Default;
            }

            Promocode = string.Empty;

            IOrder order = PluginContext.Operations.GetOrderById(_orderId);

            // After the order's data is reset to null, CheckOrderPromocode reloads the form state
            // from the order so the two stay in step.
            order.SetPromocodeData(null, _operationService);
            CheckOrderPromocode(order);
        }

        /// <summary>
        /// Условия прохождения валидации для применения промокода или сканирования QR-кода
        /// </summary>
        public bool CanContinue()
        {
            IOrder order = PluginContext.Operations.GetOrderById(_orderId);

            // With no active promocode, the user can continue only if the order carries a premium
            // client id; an active promocode always allows it.
            if (!IsPromocodeActivated)
            {
                return order.GetPremiumClientId().HasValue;
            }

            return true;
        }

        /// <summary>
        /// Условия доступа кнопки применения псевдонимной акции
        /// </summary>
        public bool CanPromocodeActivate()
        {
            // The user can activate when there is non-blank text and a scanned bonus link has not
            // set the status to Disabled.
            return (!string.IsNullOrWhiteSpace(Promocode) && !(PromocodeStatus == PromocodeStatus.Disabled));
        }

        /// <summary>
        /// Проверка на наличие премиальной подписки у заказа
        /// </summary>
        /// <param name="order">Заказ</param>
        private void CheckOrderMtsPremium(IOrder order)
        {
            // A premium client id excludes a promocode, so any stored code is reset before the
            // success notice is shown.
            if (order.GetPremiumClientId().HasValue)
            {
                order.SetPromocodeData(null, _operationService);
                AddInformationNotification("MTS Premium успешно применен");
            }
        }

        /// <summary>
        /// Проверка на добавление промокода у заказа
        /// </summary>
        /// <param name="order">Заказ</param>
        private void CheckOrderPromocode(IOrder order)
        {
            // The activated flag follows whether the order has a non-blank stored code. Only a
            // stored code is checked again, and without a phone; an empty one gets the status
            // None.
            Promocode = order.GetPromocodeData();

            IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
            PromocodeStatus = IsPromocodeActivated ? PromocodeHelper.CheckPromocode(Promocode) : PromocodeStatus.None;
            if (PromocodeStatus == PromocodeStatus.Active)
            {
                AddInformationNotification("Промокод был применен");
            }
        }

        /// <summary>
        /// Each notification helper overwrites the type, title and text together, so only the
        /// latest message is shown.
        /// </summary>
        private void AddErrorNotification(string title, string text = null)
        {
            NotificationType = NotificationType.Error;
            NotificationTitle = title;
            NotificationText = text;
        }

        private void AddInformationNotification(string title, string text = null)
        {
            NotificationType = NotificationType.Information;
            NotificationTitle = title;
            NotificationText = text;
        }

        /// <summary>
        /// Used by the constructor before the order checks, so a notice appears only if one of
        /// those checks sets one.
        /// </summary>
        private void AddNoneNotification()
        {
            NotificationType = NotificationType.None;
            NotificationTitle = String.Empty;
            NotificationText = String.Empty;
        }
    }
}
