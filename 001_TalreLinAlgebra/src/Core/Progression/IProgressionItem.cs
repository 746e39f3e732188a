/*
 * Describes a progress entry with a settable lock state and a star count.
 */
namespace TalreLin.Algebra.Core.Progression
{
    public interface IProgressionItem
    {
        LockState LockState { get; set; }
        int Stars { get; }
    }

    public enum LockState
    {
        Won,
        Locked,
        Opened
    }
}
