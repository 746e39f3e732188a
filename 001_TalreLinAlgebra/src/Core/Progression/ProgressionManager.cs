/*
 * Owns the one Progression object and persists it under the "Progression" key of the injected
 * storage. Initialize loads it: an existing key is read back and a missing key gives a fresh
 * Progression. SetState replaces it and saves at once, while Reset only swaps in a new object in
 * memory.
 */
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.Algebra.Core.Progression
{
    public class ProgressionManager : IStateable<Core.Progression.Progression>, IInitializable
    {
        public const string StorageKey = "Progression";
        private readonly IFullDataStorage storage;
        public Core.Progression.Progression Progression { get; private set; }

        public ProgressionManager(IFullDataStorage storage)
        {
            this.storage = storage;
        }

        public void Initialize()
        {
            Load();
        }

        public void Load()
        {
            Progression = storage.HasKey(StorageKey)
                ? storage.GetOrCreateSafe<Core.Progression.Progression>(StorageKey, null)
                : new Core.Progression.Progression();
        }

        public void Save()
        {
            storage.Set(StorageKey, Progression);
        }

        public void Reset()
        {
            var lastGeneration = Progression.generation;
            // Only the generation carries over, incremented by one (3 becomes 4). Bundles, the
            // current bundle and the practice flag start over, and nothing is saved here.
            Progression = new Core.Progression.Progression { generation = lastGeneration + 1 };
        }

        public void SetState(Core.Progression.Progression state)
        {
            Progression = state;
            Save();
        }

        public Core.Progression.Progression GetState()
        {
            return Progression;
        }
    }
}
