/*
 * Builds one synchronizer for a profile by asking every injected factory for its own synchronizer.
 * It combines them, with the shared trigger set, into a CompositeSynchronizer that is initialized
 * before it is returned. The same triggers enumerable goes to every composite this factory
 * creates.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Synchronization;

namespace Ralvania.Family.Profiles
{
    public class ProfileSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        readonly IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> synchronizerFactories;
        readonly IEnumerable<ISynchronizationTrigger> triggers;

        public ProfileSynchronizerFactory(IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> synchronizerFactories, IEnumerable<ISynchronizationTrigger> triggers)
        {
            this.synchronizerFactories = synchronizerFactories;
            this.triggers = triggers;
        }

        public ISynchronizer<IProfile> Create(IProfile profile)
        {
            // Select is deferred, so the inner factories run when the composite enumerates this
            // sequence, not on this line.
            var result = new CompositeSynchronizer<IProfile>(profile, synchronizerFactories.Select(factory => factory.Create(profile)), triggers);
            result.Initialize();
            return result;
        }
    }
}
