namespace Ralvania.Family.Login
{
    /// <summary>
    /// The signed-in family account's id; null when nobody is signed in.
    /// </summary>
    public interface IUserIdProvider
    {
        string UserId { get; }
    }

    /// <summary>
    /// Gives what back-end requests made for the signed-in account are authenticated with.
    /// </summary>
    public interface IAuthenticatorProvider
    {
    }
}
