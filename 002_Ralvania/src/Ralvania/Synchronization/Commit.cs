using System;
using System.Collections.Generic;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// One saved state: its bytes and the metadata that describe it.
    /// </summary>
    public interface ICommit
    {
        byte[] Data { get; }
        IDictionary<string, string> Metadata { get; }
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
