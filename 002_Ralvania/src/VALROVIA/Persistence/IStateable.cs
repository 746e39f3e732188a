namespace VALROVIA.Persistence
{
    /// <summary>
    /// Holds a state that can be loaded, saved, reset and replaced.
    /// </summary>
    public interface IStateable<T>
    {
        void Load();
        void Save();
        void Reset();
        T GetState();
        void SetState(T state);
    }
}
