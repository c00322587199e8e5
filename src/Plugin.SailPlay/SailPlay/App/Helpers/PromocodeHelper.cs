/*
 * Asks the server at Settings.Address, through Main.Request, whether a promo code is active for a
 * guest's phone, and reduces the answer to a status; PromocodeValidator accepts a code only when
 * that status is Active.
 */
using System;
using Serilog;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Проверка промокодов в SailPlay
    /// </summary>
    public static class PromocodeHelper
    {
        /// <summary>
        /// Состояние промокода
        /// </summary>
        public enum PromocodeStatus
        {
            None,
            Default,
            Active,
            Disabled,
            Inactive
        }

        /// <summary>
        /// Запрашивает у SailPlay, активен ли промокод для телефона гостя
        /// </summary>
        public static PromocodeStatus CheckPromocode(string promocode, string phone = null)
        {
            try
            {
                // A null phone is sent as an empty phone parameter, and both values are escaped,
                // so a code such as A&B arrives as A%26B rather than splitting the query.
                var answer = Main.Request($"promocode?code={Uri.EscapeDataString(promocode)}&phone={Uri.EscapeDataString(phone ?? string.Empty)}");
                // A missing or non-boolean active field makes this cast throw, which ends in the
                // catch below.
                return (bool)answer["active"] ? PromocodeStatus.Active : PromocodeStatus.Inactive;
            }
            catch (Exception exception)
            {
                // Network, server and parse failures are logged and reported as Inactive, so an
                // unreachable server makes every code fail validation instead of breaking the
                // view.
                Log.Error(exception, "The promo code check failed with an error: {ErrorMessage}", exception.Message);
                return PromocodeStatus.Inactive;
            }
        }
    }
}
