// Stand-in for UniRx (UniRx reactive library, not served here): hands the work on to System.Reactive and adds what
// the game names from UniRx: Unit, Disposable.Create, Observable.Create/Return/Throw, Observable.Timer on the frame
// loop, Observable.EveryApplicationPause (fed by EngineHost.SendApplicationPause), Select/Retry, Subscribe with
// delegates and AddTo(Component/GameObject), which disposes when the GameObject is destroyed. No System.Reactive
// namespace need be imported next to UniRx.
using System;
using System.Runtime.ExceptionServices;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	[Serializable]
	public readonly struct Unit : IEquatable<Unit>
	{
		public static Unit Default => default;
		public bool Equals(Unit other) => true;
		public override bool Equals(object obj) => obj is Unit;
		public override int GetHashCode() => 0;
		public override string ToString() => "()";
		public static bool operator ==(Unit a, Unit b) => true;
		public static bool operator !=(Unit a, Unit b) => false;
	}

	public static class Disposable
	{
		public static IDisposable Create(Action dispose) => System.Reactive.Disposables.Disposable.Create(dispose);
	}

	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
		public static IObservable<T> Return<T>(T value) => Rx.Return(value);
		public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);

		/// <summary>One value (0) once dueTime of game time has passed, counted from the next frame, then completes.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Create<long>(observer =>
		{
			bool stopped = false;
			double left = dueTime.TotalSeconds;
			int startFrame = Time.frameCount;
			FrameLoop.Add(() =>
			{
				if (stopped) return true;
				if (Time.frameCount == startFrame || (left -= Time.deltaTime) > 1e-6) return false;
				observer.OnNext(0);
				observer.OnCompleted();
				return true;
			});
			return Disposable.Create(() => stopped = true);
		});

		public static IObservable<bool> EveryApplicationPause() => Rx.Create<bool>(observer =>
		{
			Action<bool> onPause = observer.OnNext;
			EngineHost.ApplicationPausing += onPause;
			return Disposable.Create(() => EngineHost.ApplicationPausing -= onPause);
		});

		public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);

		/// <summary>Subscribes at most retryCount times in all, until one subscription does not fail.</summary>
		public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) => Rx.Retry(source, retryCount);
	}

	public static class ObserverExtensions
	{
		// The optional parameters make System.ObservableExtensions' overloads win where `using System;` brings those in.
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null) =>
			source.Subscribe(System.Reactive.Observer.Create(onNext, onError ?? (e => ExceptionDispatchInfo.Capture(e).Throw()), onCompleted ?? (() => { })));
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => AddTo(disposable, component ? component.gameObject : null);

		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (!gameObject)
			{
				disposable.Dispose();
				return disposable;
			}
			var trigger = gameObject.GetComponent<DestroyTrigger>() ?? gameObject.AddComponent<DestroyTrigger>();
			trigger.Disposables.Add(disposable);
			if (!trigger.Awoken)
				FrameLoop.Add(() =>
				{
					if (!trigger) trigger.Disposables.Dispose();
					return !trigger || trigger.Awoken;
				});
			return disposable;
		}
	}

	/// <summary>Disposes what AddTo gave it when its GameObject is destroyed (the frame loop covers one never awoken).</summary>
	sealed class DestroyTrigger : MonoBehaviour
	{
		internal readonly System.Reactive.Disposables.CompositeDisposable Disposables = new System.Reactive.Disposables.CompositeDisposable();
		internal bool Awoken;
		void Awake() => Awoken = true;
		void OnDestroy() => Disposables.Dispose();
	}
}
