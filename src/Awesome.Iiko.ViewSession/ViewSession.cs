using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// Сеанс представлений: один STA-поток с диспетчером WPF, в котором показываются окна плагина
    /// </summary>
    public class ViewSession
    {
        private static Dispatcher _dispatcher;
        private static Action _closeView;

        /// <summary>
        /// Запускает поток представлений
        /// </summary>
        public static void Initialize()
        {
            // The caller waits on this event until the new thread has set _dispatcher, so Shutdown
            // and ShowView never find it unset after Initialize returns.
            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    // Closes the open view when the dispatcher shuts down, so Shutdown also closes
                    // it.
                    _dispatcher.ShutdownStarted += (sender, args) => _closeView?.Invoke();
                    started.Set();
                    Dispatcher.Run();
                });
                // WPF windows need an STA thread, and the apartment can only be set before Start.
                thread.SetApartmentState(ApartmentState.STA);
                // As a background thread it does not keep the process alive once the host ends.
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }
        }

        /// <summary>
        /// Закрывает открытое представление и завершает поток представлений
        /// </summary>
        public static void Shutdown()
        {
            _dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// Показывает новое представление вместо открытого
        /// </summary>
        public void ShowView(Func<Window> generator)
        {
            _dispatcher.Invoke(() =>
            {
                // Only one view is open at a time: the previous one closes before the next one is
                // built.
                _closeView?.Invoke();
                var view = generator();
                _closeView = view.Close;
                view.Show();
            });
        }

        /// <summary>
        /// Показывает модальное окно и возвращает его результат
        /// </summary>
        public bool? ShowDialog(Func<Window> generator)
        {
            // Invoke blocks the caller until the dialog closes, because ShowDialog runs its own
            // loop on the view thread.
            return _dispatcher.Invoke(() => generator().ShowDialog());
        }
    }
}
