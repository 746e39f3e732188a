using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// Brings the copies of one item into agreement (e.g. a profile's saved state and a remote copy of it).
    /// </summary>
    public interface ISynchronizer<T> : IDisposable
    {
        UniTask Synchronize();
    }

    /// <summary>
    /// Decides when an item is synchronized: from Attach until the result is disposed, it calls synchronize
    /// whenever its moment comes.
    /// </summary>
    public interface ISynchronizationTrigger
    {
        IDisposable Attach(object item, Func<UniTask> synchronize);
    }

    /// <summary>
    /// Synchronizes one item with each of its synchronizers in turn whenever one of its triggers fires; Initialize
    /// attaches the triggers.
    /// </summary>
    public class CompositeSynchronizer<T> : ISynchronizer<T>
    {
        readonly T item;
        readonly List<ISynchronizer<T>> synchronizers;
        readonly IEnumerable<ISynchronizationTrigger> triggers;
        readonly List<IDisposable> attachments = new List<IDisposable>();

        public CompositeSynchronizer(T item, IEnumerable<ISynchronizer<T>> synchronizers, IEnumerable<ISynchronizationTrigger> triggers)
        {
            this.item = item;
            this.synchronizers = synchronizers.ToList();
            this.triggers = triggers;
        }

        public void Initialize()
        {
            attachments.AddRange(triggers.Select(trigger => trigger.Attach(item, Synchronize)));
        }

        public async UniTask Synchronize()
        {
            foreach (var synchronizer in synchronizers)
            {
                await synchronizer.Synchronize();
            }
        }

        public void Dispose()
        {
            attachments.ForEach(attachment => attachment.Dispose());
            attachments.Clear();
            synchronizers.ForEach(synchronizer => synchronizer.Dispose());
        }
    }
}
