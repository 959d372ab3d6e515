// Stand-in for Cysharp's UniTask (not served by NuGet here): Task-backed tasks whose delays count the
// stand-in engine's scaled frame time, so their continuations run in frames.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Task task;
        internal UniTask(Task task) => this.task = task;
        /// <summary>
        /// Because it is backed by a Task, one value can be awaited any number of times here, while
        /// UniTask supports awaiting each value only once.
        /// </summary>
        public TaskAwaiter GetAwaiter() => (task ?? Task.CompletedTask).GetAwaiter();

        /// <summary>Lets it run; what it throws is logged.</summary>
        public void Forget() => Observe(task);

        public static UniTask Delay(TimeSpan delayTimeSpan)
        {
            var done = new TaskCompletionSource();
            Engine.After((float)delayTimeSpan.TotalSeconds, done.SetResult);
            return new(done.Task);
        }

        public static UniTask Yield() => Delay(TimeSpan.Zero);
        public static UniTask WhenAll(params UniTask[] tasks) => new(Task.WhenAll(tasks.Select(t => t.task ?? Task.CompletedTask)));
        internal static async void Observe(Task task) => await (task ?? Task.CompletedTask);
    }

    [AsyncMethodBuilder(typeof(UniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        private readonly Task _task;
        internal UniTaskVoid(Task task) => _task = task;
        public void Forget() => UniTask.Observe(_task);
    }

    public sealed class UniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _builder = AsyncTaskMethodBuilder.Create();
        public static UniTaskMethodBuilder Create() => new();
        public UniTask Task => new(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Builds a UniTaskVoid on the UniTask builder; the compiler wants each member declared here.</summary>
    public sealed class UniTaskVoidMethodBuilder
    {
        private readonly UniTaskMethodBuilder _builder = new();
        public static UniTaskVoidMethodBuilder Create() => new();
        public UniTaskVoid Task => new(_builder.Task.task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
