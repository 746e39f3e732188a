using System;
using System.Collections.Generic;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// One saved state: its bytes and the metadata that describe it. CompareTo is negative when this commit is the
    /// more advanced one.
    /// </summary>
    public interface ICommit
    {
        byte[] Data { get; }
        IDictionary<string, string> Metadata { get; }
        int CompareTo(ICommit other);
    }

    public class Commit : ICommit
    {
        public Commit(byte[] data, IDictionary<string, string> metadata)
        {
            Data = data;
            Metadata = metadata;
        }

        public byte[] Data { get; }
        public IDictionary<string, string> Metadata { get; }

        /// <summary>
        /// A plain commit knows no order of its own: it takes the other commit's order, reversed; two plain commits
        /// rank equal.
        /// </summary>
        public int CompareTo(ICommit other)
        {
            return other is Commit ? 0 : -other.CompareTo(this);
        }
    }

    public interface IFactory<TParam, TValue>
    {
        TValue Create(TParam param);
    }

    /// <summary>
    /// Disposing it removes the observer from the list it was added to.
    /// </summary>
    public class Unsubscriber<T> : IDisposable
    {
        private readonly List<IObserver<T>> observers;
        private readonly IObserver<T> observer;

        public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
        {
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            observers.Remove(observer);
        }
    }
}
