// Stand-in for the Windows Runtime (Windows.ApplicationModel), which these machines lack: the
// app's lifecycle and package, with host-side calls that play Windows suspending and resuming it.
using System;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        public static Package Current { get; } = new Package();

        /// <summary>
        /// The app's own folder.
        /// </summary>
        public StorageFolder InstalledLocation { get; } = new StorageFolder(AppContext.BaseDirectory);
    }

    public sealed class SuspendingEventArgs
    {
        public SuspendingOperation SuspendingOperation { get; } = new SuspendingOperation();
    }

    public sealed class SuspendingOperation
    {
        internal readonly DeferralSet Deferrals = new DeferralSet();

        public SuspendingDeferral GetDeferral()
        {
            return new SuspendingDeferral(Deferrals.Take());
        }
    }

    public sealed class SuspendingDeferral
    {
        private readonly Action _complete;

        internal SuspendingDeferral(Action complete)
        {
            _complete = complete;
        }

        public void Complete()
        {
            _complete();
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public enum ApplicationExecutionState
    {
        NotRunning = 0,
    }
}

namespace Windows.ApplicationModel.Core
{
    public static class CoreApplication
    {
        /// <summary>
        /// How long Windows waits for a suspending app's deferrals.
        /// </summary>
        private static readonly TimeSpan SuspendingDeadline = TimeSpan.FromSeconds(5);

        public static event EventHandler<SuspendingEventArgs> Suspending;

        public static event EventHandler<object> Resuming;

        /// <summary>
        /// Host side: suspends the app. Returns once every deferral that the handlers took is
        /// completed, or when the deadline has passed.
        /// </summary>
        public static void RaiseSuspending()
        {
            var args = new SuspendingEventArgs();
            EventHandler<SuspendingEventArgs> handlers = Suspending;
            if (handlers != null)
            {
                handlers(null, args);
            }
            args.SuspendingOperation.Deferrals.AllCompleted().Wait(SuspendingDeadline);
        }

        /// <summary>
        /// Host side: resumes the app.
        /// </summary>
        public static void RaiseResuming()
        {
            EventHandler<object> handlers = Resuming;
            if (handlers != null)
            {
                handlers(null, null);
            }
        }
    }
}
