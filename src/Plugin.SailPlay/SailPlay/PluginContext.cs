using Resto.Front.Api;

namespace Plugin.SailPlay
{
    /// <summary>
    /// Контекст плагина: сервис операций iikoFront и сеанс представлений
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Reads the host context on every access, so a replaced
        /// Resto.Front.Api.PluginContext.Operations is seen at once.
        /// </summary>
        public static IOperationService Operations => Resto.Front.Api.PluginContext.Operations;

        /// <summary>
        /// Null until Initialize runs. Each call to Initialize replaces the session.
        /// </summary>
        public static Awesome.Iiko.ViewSession.ViewSession ViewSession { get; private set; }

        /// <summary>
        /// Создает сеанс представлений плагина
        /// </summary>
        public static void Initialize()
        {
            ViewSession = new Awesome.Iiko.ViewSession.ViewSession();
        }
    }
}
