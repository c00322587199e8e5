using System.IO;

namespace Plugin.SailPlay
{
    /// <summary>
    /// Настройки плагина в файле рядом со сборкой
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Computed on the first use of Settings. The file sits in the folder of the plug-in
        /// assembly.
        /// </summary>
        private static readonly string FilePath = Path.Combine(Path.GetDirectoryName(typeof(Settings).Assembly.Location), "SailPlay.address");

        /// <summary>
        /// Адрес сервера SailPlay
        /// </summary>
        public static string Address { get; set; } = "http://localhost:8080/";

        /// <summary>
        /// Читает настройки из файла, если он есть
        /// </summary>
        public static void Load()
        {
            if (File.Exists(FilePath))
            {
                // Trim drops a trailing newline or spaces left by hand editing, which would
                // otherwise end up in the server URI.
                Address = File.ReadAllText(FilePath).Trim();
            }
        }

        /// <summary>
        /// Сохраняет настройки в файл
        /// </summary>
        public static void Save()
        {
            // Overwrites the file with the address as it is; Load trims it when it is read back.
            File.WriteAllText(FilePath, Address);
        }
    }
}
