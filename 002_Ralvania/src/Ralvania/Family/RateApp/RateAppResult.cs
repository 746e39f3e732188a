/*
 * The only outcome RequestRateApp reports: the review dialog was dismissed.
 */
namespace Ralvania.Family.RateApp
{
    public enum RateAppResult
    {
        Dismissed
    }
}
