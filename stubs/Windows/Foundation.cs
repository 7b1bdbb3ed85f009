// Stand-in for the Windows Runtime (Windows.Foundation and its .NET extensions), which these
// machines lack: only what the library, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    public interface IAsyncAction
    {
    }

    public interface IAsyncOperation<TResult>
    {
    }

    /// <summary>
    /// An action running as a task.
    /// </summary>
    internal sealed class AsyncAction : IAsyncAction
    {
        internal AsyncAction(Task task)
        {
            Task = task;
        }

        internal Task Task { get; }
    }

    /// <summary>
    /// An operation running as a task.
    /// </summary>
    internal sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        internal AsyncOperation(Task<TResult> task)
        {
            Task = task;
        }

        internal Task<TResult> Task { get; }
    }

    /// <summary>
    /// The deferrals taken by the handlers of one event; whoever raised the event waits until each
    /// of them is completed.
    /// </summary>
    internal sealed class DeferralSet
    {
        private readonly List<Task> _pending = new List<Task>();

        /// <summary>
        /// Returns the call that completes the new deferral.
        /// </summary>
        internal Action Take()
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_pending)
            {
                _pending.Add(completion.Task);
            }
            return () => completion.TrySetResult(true);
        }

        internal Task AllCompleted()
        {
            lock (_pending)
            {
                return Task.WhenAll(_pending.ToArray());
            }
        }
    }
}

namespace Windows.Foundation.Metadata
{
    /// <summary>
    /// Marks the overload that Windows Runtime callers choose among those of the same arity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DefaultOverloadAttribute : Attribute
    {
    }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }

    internal sealed class PropertySet : Dictionary<string, object>, IPropertySet
    {
    }
}

namespace System
{
    /// <summary>
    /// Awaits Windows Runtime async operations and turns them into tasks, as .NET does.
    /// </summary>
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source)
        {
            return ((AsyncAction)source).Task;
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return ((AsyncOperation<TResult>)source).Task;
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.AsTask().GetAwaiter();
        }
    }
}
