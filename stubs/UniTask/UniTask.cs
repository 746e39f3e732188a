// Stand-in for UniTask (Cysharp.Threading.Tasks, not served here): UniTask / UniTask<T> awaitables with async method
// builders, UniTaskCompletionSource(<T>), frame waits, Forget, ToCoroutine, awaiting AsyncOperation and
// IObservable.ToUniTask. Waits and delays advance only in the frame loop (UnityEngine.EngineHost.Updating, counted
// from the frame after the call); a continuation is run where its task completes when that is the frame-loop thread,
// and is handed to the frame loop otherwise. Faults of a Forget()-ed task go to Debug.LogException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
	public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }

	public readonly struct AsyncUnit { }

	/// <summary>The frame-loop queue: each step runs once per frame until it returns true.</summary>
	static class FrameLoop
	{
		static List<Func<bool>> s_Steps = new List<Func<bool>>();
		static int s_Thread = Environment.CurrentManagedThreadId;

		static FrameLoop() => EngineHost.Updating += Pump;

		/// <summary>Until the first frame, the thread that first made a task counts as the frame-loop thread.</summary>
		internal static void Touch() { }

		internal static bool OnLoopThread => Environment.CurrentManagedThreadId == s_Thread;
		internal static void Add(Func<bool> step) { lock (s_Steps) s_Steps.Add(step); }
		internal static void Run(Action action) { if (OnLoopThread) action(); else Add(() => { action(); return true; }); }

		/// <summary>
		/// Besides logging it, as the library's default unobserved-exception handler does, this
		/// stub also keeps each fault in EngineHost.Exceptions.
		/// </summary>
		internal static void Report(Exception e)
		{
			EngineHost.Exceptions.Add(e);
			Debug.LogException(e);
		}

		static void Pump()
		{
			s_Thread = Environment.CurrentManagedThreadId;
			List<Func<bool>> now;
			lock (s_Steps) { now = s_Steps; s_Steps = new List<Func<bool>>(); }
			var keep = new List<Func<bool>>();
			foreach (var step in now)
			{
				bool done = true;
				try { done = step(); }
				catch (Exception e) { Report(e); }
				if (!done) keep.Add(step);
			}
			lock (s_Steps) { keep.AddRange(s_Steps); s_Steps = keep; }
		}
	}

	interface IPromise
	{
		UniTaskStatus Status { get; }
		void OnCompleted(Action continuation);
		void ThrowIfFailed();
	}

	public class UniTaskCompletionSource<T> : IPromise
	{
		T m_Result;
		ExceptionDispatchInfo m_Error;
		Action m_Continuations;

		public UniTaskCompletionSource() => FrameLoop.Touch();

		public UniTaskStatus Status { get; private set; }
		public UniTask<T> Task => new UniTask<T>(this);

		public bool TrySetResult(T result) => Complete(UniTaskStatus.Succeeded, result, null);
		public bool TrySetException(Exception exception) =>
			Complete(exception is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted, default, ExceptionDispatchInfo.Capture(exception));
		public bool TrySetCanceled(CancellationToken cancellationToken = default) => TrySetException(new OperationCanceledException(cancellationToken));

		bool Complete(UniTaskStatus status, T result, ExceptionDispatchInfo error)
		{
			Action continuations;
			lock (this)
			{
				if (Status != UniTaskStatus.Pending) return false;
				m_Result = result;
				m_Error = error;
				Status = status;
				continuations = m_Continuations;
				m_Continuations = null;
			}
			if (continuations != null)
				foreach (Action c in continuations.GetInvocationList()) FrameLoop.Run(c);
			return true;
		}

		public void OnCompleted(Action continuation)
		{
			lock (this)
				if (Status == UniTaskStatus.Pending) { m_Continuations += continuation; return; }
			FrameLoop.Run(continuation);
		}

		public void ThrowIfFailed()
		{
			if (Status == UniTaskStatus.Pending) throw new InvalidOperationException("The task has not completed yet.");
			m_Error?.Throw();
		}

		internal T GetResult() { ThrowIfFailed(); return m_Result; }
	}

	public class UniTaskCompletionSource : UniTaskCompletionSource<AsyncUnit>
	{
		public bool TrySetResult() => TrySetResult(default);
		public new UniTask Task => new UniTask(this);
	}

	[AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
	public readonly struct UniTask
	{
		readonly IPromise m_Source;
		internal UniTask(IPromise source) { m_Source = source; }

		public static readonly UniTask CompletedTask = default;
		public Awaiter GetAwaiter() => new Awaiter(m_Source);

		/// <summary>
		/// The library's WaitUntil also takes a PlayerLoopTiming that picks the loop stage the
		/// predicate runs in. This stub has no such argument and checks every predicate in its
		/// single frame loop.
		/// </summary>
		public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default) => Wait(predicate, cancellationToken);

		static UniTask Wait(Func<bool> done, CancellationToken cancellationToken)
		{
			var s = new UniTaskCompletionSource();
			int startFrame = Time.frameCount;
			FrameLoop.Add(() =>
			{
				if (cancellationToken.IsCancellationRequested) return s.TrySetCanceled(cancellationToken) || true;
				if (Time.frameCount == startFrame) return false;
				try { return done() && s.TrySetResult(); }
				catch (Exception e) { return s.TrySetException(e) || true; }
			});
			return s.Task;
		}

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			readonly IPromise m_Source;
			internal Awaiter(IPromise source) { m_Source = source; }
			public bool IsCompleted => m_Source == null || m_Source.Status != UniTaskStatus.Pending;
			public void GetResult() => m_Source?.ThrowIfFailed();
			public void OnCompleted(Action continuation) => m_Source.OnCompleted(continuation);
			public void UnsafeOnCompleted(Action continuation) => m_Source.OnCompleted(continuation);
		}
	}

	[AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
	public readonly struct UniTask<T>
	{
		readonly UniTaskCompletionSource<T> m_Source;
		internal UniTask(UniTaskCompletionSource<T> source) { m_Source = source; }

		public Awaiter GetAwaiter() => new Awaiter(m_Source);
		public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.m_Source);

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			readonly UniTaskCompletionSource<T> m_Source;
			internal Awaiter(UniTaskCompletionSource<T> source) { m_Source = source; }
			public bool IsCompleted => m_Source == null || m_Source.Status != UniTaskStatus.Pending;
			public T GetResult() => m_Source == null ? default : m_Source.GetResult();
			public void OnCompleted(Action continuation) => m_Source.OnCompleted(continuation);
			public void UnsafeOnCompleted(Action continuation) => m_Source.OnCompleted(continuation);
		}
	}

	public struct AsyncUniTaskMethodBuilder
	{
		AsyncUniTaskMethodBuilder<AsyncUnit> m_Inner;
		public static AsyncUniTaskMethodBuilder Create() => default;
		public UniTask Task => m_Inner.Task;
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) => m_Inner.SetStateMachine(stateMachine);
		public void SetResult() => m_Inner.SetResult(default);
		public void SetException(Exception exception) => m_Inner.SetException(exception);
		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => m_Inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => m_Inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
	}

	public struct AsyncUniTaskMethodBuilder<T>
	{
		UniTaskCompletionSource<T> m_Source;
		Action m_MoveNext;

		public static AsyncUniTaskMethodBuilder<T> Create() => default;
		UniTaskCompletionSource<T> Source => m_Source ??= new UniTaskCompletionSource<T>();
		public UniTask<T> Task => Source.Task;
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) => m_MoveNext ??= stateMachine.MoveNext;
		public void SetResult(T result) => Source.TrySetResult(result);
		public void SetException(Exception exception) => Source.TrySetException(exception);

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			if (m_MoveNext == null)
			{
				_ = Source;
				IAsyncStateMachine boxed = stateMachine;
				m_MoveNext = boxed.MoveNext;
				boxed.SetStateMachine(boxed);
			}
			awaiter.OnCompleted(m_MoveNext);
		}

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => AwaitOnCompleted(ref awaiter, ref stateMachine);
	}

	public static class UniTaskExtensions
	{
		public static void Forget(this UniTask task)
		{
			var awaiter = task.GetAwaiter();
			awaiter.OnCompletedOrNow(() => { try { awaiter.GetResult(); } catch (OperationCanceledException) { } catch (Exception e) { FrameLoop.Report(e); } });
		}


		static void OnCompletedOrNow(this UniTask.Awaiter awaiter, Action action)
		{
			if (awaiter.IsCompleted) action();
			else awaiter.OnCompleted(action);
		}

		/// <summary>A coroutine that waits for the task and then rethrows its fault, if any.</summary>
		public static IEnumerator ToCoroutine(this UniTask task)
		{
			var awaiter = task.GetAwaiter();
			while (!awaiter.IsCompleted) yield return null;
			awaiter.GetResult();
		}

		public static IEnumerator ToCoroutine<T>(this UniTask<T> task) => ((UniTask)task).ToCoroutine();

		public static UniTask.Awaiter GetAwaiter(this AsyncOperation operation)
		{
			var s = new UniTaskCompletionSource();
			operation.completed += _ => s.TrySetResult();
			return s.Task.GetAwaiter();
		}

		/// <summary>Completes with the first value (useFirstValue) or the last value at OnCompleted; faults on OnError.</summary>
		public static UniTask<T> ToUniTask<T>(this IObservable<T> source, bool useFirstValue = false, CancellationToken cancellationToken = default)
		{
			var s = new UniTaskCompletionSource<T>();
			var observer = new Observer<T>(s, useFirstValue);
			observer.Subscription = source.Subscribe(observer);
			if (s.Status != UniTaskStatus.Pending) observer.Subscription.Dispose();
			if (cancellationToken.CanBeCanceled) cancellationToken.Register(() => { s.TrySetCanceled(cancellationToken); observer.Subscription?.Dispose(); });
			return s.Task;
		}

		sealed class Observer<T> : IObserver<T>
		{
			readonly UniTaskCompletionSource<T> m_Source;
			readonly bool m_First;
			bool m_HasValue;
			T m_Last;
			internal IDisposable Subscription;

			internal Observer(UniTaskCompletionSource<T> source, bool first) { m_Source = source; m_First = first; }

			public void OnNext(T value)
			{
				if (!m_First) { m_HasValue = true; m_Last = value; }
				else if (m_Source.TrySetResult(value)) Subscription?.Dispose();
			}

			public void OnError(Exception error) => m_Source.TrySetException(error);
			public void OnCompleted() =>
				_ = m_HasValue ? m_Source.TrySetResult(m_Last) : m_Source.TrySetException(new InvalidOperationException("Sequence contains no elements."));
		}
	}
}
