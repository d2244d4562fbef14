using System;
using System.Windows.Threading;

namespace SMARTInkBase
{
    /// <summary>
    /// Queues calls on the main thread, the thread that starts the program.
    /// </summary>
    public static class MainThreadInvoker
    {
        /// <summary>
        /// The main thread's dispatcher; the program binds it when it starts.
        /// </summary>
        public static Dispatcher MainDispatcher { get; set; }

        /// <summary>
        /// Queues the call and returns at once.
        /// </summary>
        public static void BeginInvoke(Delegate method, params object[] args)
        {
            // Mono lacks Dispatcher.BeginInvoke(Delegate, params object[]), so the call is wrapped.
            MainDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => method.DynamicInvoke(args)));
        }
    }
}
