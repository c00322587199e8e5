using System.Resources;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Строки интерфейса из ресурса Strings
    /// </summary>
    public static class CultureHelper
    {
        private static readonly ResourceManager Strings = new ResourceManager("Plugin.SailPlay.Strings", typeof(CultureHelper).Assembly);

        /// <summary>
        /// Возвращает строку по ключу
        /// </summary>
        public static string GetCultureString(string key)
        {
            // Uses the current UI culture and returns null for a missing key.
            return Strings.GetString(key);
        }
    }
}
