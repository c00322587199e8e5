using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Окно представления, к которому привязана модель
    /// </summary>
    public class ViewModel
    {
        /// <summary>
        /// Set by BaseModel.Bind to the window the model is bound to.
        /// </summary>
        public Window Window { get; set; }
    }
}
