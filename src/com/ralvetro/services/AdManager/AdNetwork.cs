using UnityEngine;

namespace com.ralvetro.services.AdManager
{
    /// <summary>
    /// An ad network component that AdManager finds beside it, initializes and registers at start.
    /// </summary>
    public abstract class AdNetwork : MonoBehaviour
    {
        public abstract AdNetworkName NetworkName { get; }

        public abstract void InitializeSdk();

        public abstract void RegisterEvents();

        public abstract void DeregisterEvents();
    }
}
