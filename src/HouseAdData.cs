using UnityEngine;

public class HouseAdData
{
    public string buildId;
    public string iOSUrl;
    public string androidUrl;
    public string moreImageDownloadLink;
    public string featuredImageDownloadLink;
    public int featurePriority;
    public int moreOrder;
    public bool isFeatured;

    public int updatedEpoch = 0;

    public Texture2D moreTexture = null;
    public Texture2D featuredTexture = null;

    /// <summary>
    /// Returns the iOS url on iOS, the Android url elsewhere.
    /// </summary>
    public string GetPlatformBasedUrl()
    {
#if UNITY_IOS
        return iOSUrl;
#else
        return androidUrl;
#endif
    }

    

    /// <summary>
    /// True when the data's epoch is newer than the one stored under buildId; an unstored key reads
    /// as 0.
    /// </summary>
    public bool isUpdated()
    {
        return updatedEpoch > PlayerPrefs.GetInt(buildId);
    }

    public void SetUpdatedEpoch(int epoch)
    {
        PlayerPrefs.SetInt(buildId, epoch);
    }

    public void SetUpdatedEpoch()
    {
        PlayerPrefs.SetInt(buildId, updatedEpoch);
    }
}
