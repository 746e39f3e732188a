namespace Ralvania.Family.Login
{
    /// <summary>
    /// Gives the signed-in family account's id.
    /// </summary>
    public interface IUserIdProvider
    {
    }

    /// <summary>
    /// Gives what back-end requests made for the signed-in account are authenticated with.
    /// </summary>
    public interface IAuthenticatorProvider
    {
    }
}
