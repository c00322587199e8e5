namespace Plugin.SailPlay.App.Wpf.Controls.NotificationBar
{
    /// <summary>
    /// Вид уведомления
    /// </summary>
    public enum NotificationType
    {
        None,
        Information,
        Error
    }
}
