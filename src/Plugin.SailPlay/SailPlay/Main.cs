using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Plugin.SailPlay.App.Wpf.Models.Config;
using Plugin.SailPlay.App.Wpf.Views;
using Serilog;

namespace Plugin.SailPlay
{
    /// <summary>
    /// Запуск плагина: кнопки на экране заказа и в меню плагинов, соединение с SailPlay
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// One client is shared by every request. It is null before Run and after Stop, and Request
        /// then throws NullReferenceException.
        /// </summary>
        private static HttpClient _client;

        /// <summary>
        /// Читает настройки, открывает соединение с SailPlay и добавляет кнопки плагина
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // Loaded first, so the plug-ins menu dialog starts from the saved address.
            Settings.Load();
            _client = new HttpClient();
            // For project "A", release type "beta" and version "1.0" this gives "A/1.0-beta".
            // ParseAdd throws FormatException if the result is not a valid User-Agent value.
            _client.DefaultRequestHeaders.UserAgent.ParseAdd($"{projectName}/{releaseVersion}-{releaseType}");

            // Errors raised in the views are only logged, never rethrown.
            Action<Exception> onError = e => Log.Error(e, e.Message);
            // The host removes a button when its subscription is disposed, so whoever owns the
            // stack must dispose it when the plug-in stops.
            subscriptions.Push(PluginContext.Operations.AddButtonToOrderEditScreen("SailPlay", x =>
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(x.order.Id, x.vm, onError, x.os))));
            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("SailPlay: адрес сервера", vm =>
            {
                var model = new CheckingPointSaleDataModel(Settings.Address);
                // Only an explicit true saves. A cancelled or null result keeps the old address.
                if (PluginContext.ViewSession.ShowDialog(() => CheckingPointSaleDataView.Generator(model)) == true)
                {
                    // Request reads Settings.Address on every call, so the new address applies to
                    // the next request.
                    Settings.Address = model.Address;
                    Settings.Save();
                }
            }));
        }

        /// <summary>
        /// Закрывает соединение с SailPlay
        /// </summary>
        public static void Stop()
        {
            // Calling Stop before Run, or a second time, does nothing.
            _client?.Dispose();
            _client = null;
        }

        /// <summary>
        /// Запрашивает SailPlay по адресу из настроек и возвращает ответ
        /// </summary>
        internal static JObject Request(string query)
        {
            return JObject.Parse(_client.GetStringAsync(new Uri(new Uri(Settings.Address), query)).Result);
        }
    }
}
