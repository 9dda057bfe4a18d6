/*
 * Rewarded-video support an AdNetwork may add; AdManager initializes and shows through it.
 */
namespace com.ralvetro.services.AdManager
{
    public interface IRewardVideoAd
    {
        bool IsAvailableRewardVideo { get; }

        void InitializeRewardVideo();

        bool ShowRewardVideo();
    }
}
