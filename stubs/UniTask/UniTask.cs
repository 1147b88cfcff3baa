// Library replacement (working): UniTask over System.Threading.Tasks. Delay and Yield run on the engine's
// frame clock; continuations run inside EngineLoop.Tick on its single-threaded SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only Update exists in this stub, while UniTask has a value for each player loop stage; Yield
    /// and Delay here take no notice of the timing.
    /// </summary>
    public enum PlayerLoopTiming
    {
        Update,
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private static readonly List<Waiter> _waiters = new();
        internal readonly Task Inner;

        public UniTask(Task task)
        {
            Inner = task;
        }

        static UniTask()
        {
            EngineLoop.ContinuationStep += StepWaiters;
            EngineLoop.OnReset += () => _waiters.Clear();
        }

        public static UniTask CompletedTask => new(Task.CompletedTask);
        /// <summary>
        /// This hands out a Task's awaiter, so the same UniTask can be awaited again and again in
        /// this stub, unlike UniTask, whose pooled tasks may be awaited only once.
        /// </summary>
        public TaskAwaiter GetAwaiter() => (Inner ?? Task.CompletedTask).GetAwaiter();
        public bool IsCompleted => Inner == null || Inner.IsCompleted;

        /// <summary>
        /// ignoreTimeScale and delayTiming are not used, so the wait always counts Time.time;
        /// UniTask counts unscaled time when ignoreTimeScale is true.
        /// </summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            Wait((float)delayTimeSpan.TotalSeconds, false, cancellationToken);

        public static UniTask Yield(CancellationToken cancellationToken = default) => Wait(0, true, cancellationToken);

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken = default) =>
            Wait(0, true, cancellationToken);

        public static UniTask WhenAll(IEnumerable<UniTask> tasks) =>
            new(Task.WhenAll(tasks.Select(t => t.Inner ?? Task.CompletedTask)));

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);

        public UniTask<bool> SuppressCancellationThrow()
        {
            var inner = Inner ?? Task.CompletedTask;
            return new UniTask<bool>(inner.ContinueWith(t =>
            {
                if (t.IsCanceled) return true;
                if (t.IsFaulted) throw t.Exception!.InnerException!;
                return false;
            }, TaskContinuationOptions.ExecuteSynchronously));
        }

        private static UniTask Wait(float seconds, bool nextFrame, CancellationToken ct)
        {
            if (ct.IsCancellationRequested) return new UniTask(Task.FromCanceled(ct));
            var tcs = new TaskCompletionSource<bool>();
            if (ct.CanBeCanceled) ct.Register(() => tcs.TrySetCanceled(ct));
            _waiters.Add(new Waiter(tcs, Time.time + seconds, Time.frameCount, nextFrame));
            return new UniTask(tcs.Task);
        }

        private static void StepWaiters()
        {
            foreach (var w in _waiters.ToArray())
            {
                if (w.Tcs.Task.IsCompleted)
                {
                    _waiters.Remove(w);
                    continue;
                }

                var due = w.NextFrame ? Time.frameCount > w.Frame : Time.time >= w.Due - 1e-4f;
                if (!due) continue;
                _waiters.Remove(w);
                w.Tcs.TrySetResult(true);
            }
        }

        private sealed record Waiter(TaskCompletionSource<bool> Tcs, float Due, int Frame, bool NextFrame);
    }

    public readonly struct UniTask<T>
    {
        private readonly Task<T> _inner;

        public UniTask(Task<T> task)
        {
            _inner = task;
        }

        public TaskAwaiter<T> GetAwaiter() => _inner.GetAwaiter();
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget()
        {
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _inner;

        public static AsyncUniTaskMethodBuilder Create() => new() { _inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new(_inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _inner.SetStateMachine(stateMachine);
        public void SetResult() => _inner.SetResult();
        public void SetException(Exception exception) => _inner.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Runs like async void: an exception other than cancellation is logged by the frame loop.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        private AsyncVoidMethodBuilder _inner;

        public static AsyncUniTaskVoidMethodBuilder Create() => new() { _inner = AsyncVoidMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _inner.SetStateMachine(stateMachine);
        public void SetResult() => _inner.SetResult();
        public void SetException(Exception exception) => _inner.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Logs an exception other than cancellation.</summary>
        public static void Forget(this UniTask task)
        {
            (task.Inner ?? Task.CompletedTask).ContinueWith(t =>
            {
                if (t.IsFaulted && t.Exception!.InnerException is not OperationCanceledException)
                    Debug.LogException(t.Exception.InnerException);
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    public static class CancellationTokenExtensions
    {
        /// <summary>Disposes when the token is cancelled, at once if it already is.</summary>
        public static IDisposable AddTo(this IDisposable disposable, CancellationToken cancellationToken)
        {
            cancellationToken.Register(disposable.Dispose);
            return disposable;
        }
    }
}
