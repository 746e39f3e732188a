using System;
using Ralvania.Family.Login;
using UniRx;

namespace VALROVIA.LoginAccess
{
    /// <summary>
    /// Sign-in to a family account. The sign-in service and the family back end are not part of this build, so
    /// nobody gets signed in and no account data can be fetched.
    /// </summary>
    public class LoginAccessController : IUserIdProvider, IAuthenticatorProvider
    {
        public bool LoggedIn => UserId != null;
        public string UserId { get; private set; }

        public IObservable<string> GetEmail()
        {
            return Observable.Throw<string>(new InvalidOperationException("No family account is signed in"));
        }
    }
}
