/*
 * Ad kinds that select a priority list and tag network callbacks.
 */
namespace com.ralvetro.services.AdManager
{
    public enum AdType
    {
        Banner,
        Interstitial,
        RewardVideo
    }
}
