namespace Ralvania.Family
{
    /// <summary>
    /// Whether the family account may play this app. Paid access needs a purchase the store confirms with a valid
    /// receipt (the family back end, which would also know of plans bought elsewhere, is not part of this build);
    /// the free play chosen after the intro also gives access.
    /// </summary>
    public class AccessService
    {
        readonly RalvaniaFamilyManager manager;

        public AccessService(RalvaniaFamilyManager manager)
        {
            this.manager = manager;
        }

        public bool HasPaidAccessToGame => manager.PurchasingManager.HasValidReceiptsForAnyProduct();

        public bool HasAccessToGame => HasPaidAccessToGame || manager.Session.Data.accessType == SessionData.AccessType.FreePlayAfterIntroFlow;
    }

    public class LoggedInStatusProvider
    {
        readonly RalvaniaFamilyManager manager;

        public LoggedInStatusProvider(RalvaniaFamilyManager manager)
        {
            this.manager = manager;
        }

        // Stub accounts count as not logged in.
        public bool IsLoggedIn => manager.IsUserLoggedIn && !manager.Session.Data.IsStubUser;
    }
}
