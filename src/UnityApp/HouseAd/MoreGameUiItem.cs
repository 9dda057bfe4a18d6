using UnityEngine;
using UnityEngine.UI;

namespace UnityApp.HouseAd
{
    /// <summary>
    /// One entry of the more-games list; its Button calls OnClick.
    /// </summary>
    public class MoreGameUiItem : MonoBehaviour
    {
        [SerializeField] private RawImage image;

        private string url;

        public void SetInfo(Texture2D texture, string url)
        {
            image.texture = texture;
            this.url = url;
        }

        public void OnClick()
        {
            Application.OpenURL(url);
        }
    }
}
