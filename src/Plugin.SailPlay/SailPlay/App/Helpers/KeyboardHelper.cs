using System.Windows;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Ввод текста с экранной клавиатуры iikoFront
    /// </summary>
    public static class KeyboardHelper
    {
        /// <summary>
        /// Скрывает окно на время ввода и возвращает набранный текст, а при отмене прежний
        /// </summary>
        public static string ShowKeyboard(IViewManager viewManager, Window window, string title, string text, int maxLength)
        {
            // The window is hidden while the keyboard is open; finally shows it again even if the
            // keyboard call throws.
            window.Hide();
            try
            {
                // A null result, meaning the input was cancelled, keeps the original text.
                return viewManager.ShowKeyboard(title, text, maxLength) ?? text;
            }
            finally
            {
                window.Show();
            }
        }
    }
}
