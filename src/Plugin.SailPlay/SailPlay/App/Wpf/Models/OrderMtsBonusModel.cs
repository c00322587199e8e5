/*
 * Backs a window that applies a paid bonus link to an order by scanning it. The view manager and
 * error handler are kept only to rebuild the action selector when the user goes back. A scan is
 * validated, applied through the shared scan helper, and closes the window on success. Failures
 * leave the window open.
 */
using Plugin.SailPlay.App.Validators;

using Resto.Front.Api;
using Resto.Front.Api.UI;

using System;
using System.Windows;

using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Представляет модель бонуса МТС для заказа
    /// </summary>
    public class OrderMtsBonusModel : BaseModel
    {
        private readonly IOperationService _operationService;
        private readonly Guid _orderId;

        /// <summary>
        /// Менеджер представлений
        /// </summary>
        private readonly IViewManager _viewManager;

        /// <summary>
        /// Обработчик ошибок представления
        /// </summary>
        private readonly Action<Exception> _onError;

        /// <summary>
        /// Создает экземпляр класса OrderMtsBonusModel
        /// </summary>
        public OrderMtsBonusModel()
        {
        }

        /// <summary>
        /// Создает экземпляр класса OrderMtsBonusModel
        /// </summary>
        /// <param name="orderGuid">Идентификатор заказа</param>
        /// <param name="operationService">Сервис операций</param>
        public OrderMtsBonusModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            // The parameterless constructor leaves every field at its default, so only this
            // constructor gives a working model.
            _operationService = operationService;
            _orderId = orderGuid;
            _viewManager = viewManager;
            _onError = onError;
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
            // Dispatcher.Invoke marshals the close onto the window's thread, which matters because
            // OnBarcodeScanned calls it from inside a loading operation.
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                ViewModel.Window.Close();
            });
        }

        /// <summary>
        /// Выполнение работ при сканировании кода ссылки на платный бонус МТС
        /// </summary>
        /// <param name="value">Отсканированный QR-код</param>
        public void OnBarcodeScanned(string value)
        {
            // An invalid link or a link the helper does not apply does nothing visible: no
            // notification is set, and the window stays open.
            RunLoadingOperation(() =>
            {
                try
                {
                    BonusLinkValidator bonusLinkValidator = new BonusLinkValidator();
                    bool isValid = bonusLinkValidator.Validate(value).IsValid;

                    if (isValid)
                    {
                        var order = PluginContext.Operations.GetOrderById(_orderId);
                        // Unlike the promocode window, this one passes null as the view manager to
                        // the helper.
                        var applied = BarcodeScannedHelper.OnBonusLinkScanned(value, order, _operationService, null);

                        if (applied)
                        {
                            ToOrder();
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The failure text replaces the loading message, and the sleep keeps the
                    // operation running for three seconds after it is set.
                    SetLoadingMessage(CultureHelper.GetCultureString("string_application_attempt_failed"));

                    Serilog.Log.Error(exception, "An attempt to apply the MTS promotion ended with an error: {ErrorMessage}", exception.Message);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                }
            });
        }
    }
}
