/*
 * Base for the plugin's view models: it raises property-change notices for binding, ties itself to
 * a window through Bind, and runs work on a pool thread while IsLoading and LoadingMessage report
 * progress. Bind must run before anything reads ViewModel or the window's DataContext, and closing
 * the window disposes the model, which drops every PropertyChanged handler, so views stop
 * refreshing after close.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Базовая модель представления: уведомления об изменениях и фоновые операции с индикацией загрузки
    /// </summary>
    public class BaseModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Marks a pool thread while it is inside a loading operation, so a RunLoadingOperation
        /// call made from within one runs inline instead of queuing another task whose finally
        /// block would clear IsLoading while the outer operation is still running.
        /// </summary>
        [ThreadStatic]
        private static bool _isLoadingThread;

        private bool _isLoading;
        private string _loadingMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Окно представления модели
        /// </summary>
        public ViewModel ViewModel { get; set; }

        /// <summary>
        /// Выполняется ли операция
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Сообщение о выполняемой операции
        /// </summary>
        public string LoadingMessage
        {
            get => _loadingMessage;
            private set
            {
                _loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// Связывает модель с окном представления; модель освобождается при закрытии окна
        /// </summary>
        public Window Bind(Window window)
        {
            window.DataContext = this;
            ViewModel = new ViewModel { Window = window };
            // After the window closes the model is disposed, and handlers such as a view's
            // button-refresh subscription are gone.
            window.Closed += (sender, args) => Dispose();
            return window;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Выполняет операцию в фоновом потоке, показывая загрузку; вложенная операция выполняется сразу
        /// </summary>
        protected void RunLoadingOperation(Action operation)
        {
            if (_isLoadingThread)
            {
                operation();
                return;
            }

            // Set on the caller's thread before the task starts, so the loading state shows at
            // once; the finally block clears it on the pool thread, so PropertyChanged can fire
            // off the UI thread.
            IsLoading = true;
            Task.Run(() =>
            {
                _isLoadingThread = true;
                try
                {
                    operation();
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and swallowed; the caller never sees them, since the
                    // task is not returned.
                    Serilog.Log.Error(exception, exception.Message);
                }
                finally
                {
                    // Reset before the thread goes back to the pool; otherwise a later, unrelated
                    // task on the same thread would run its operation inline.
                    _isLoadingThread = false;
                    LoadingMessage = null;
                    IsLoading = false;
                }
            });
        }

        protected void SetLoadingMessage(string message)
        {
            LoadingMessage = message;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Once the event is cleared, later OnPropertyChanged calls reach no one.
                PropertyChanged = null;
            }
        }
    }
}
