/*
 * Exposes the device's network connectivity state through one scene-wide instance, and relays the
 * native plugin's connectivity-change notifications to its own C# event. The first instance to
 * wake claims the static slot. The Instance getter searches the scene when the slot is empty.
 * Start initialises the plugin. Subscription to the plugin's static event follows the component's
 * enabled state.
 */
namespace quarefen.talvetia.commons
{
    using UnityEngine;
    using VoxelBusters.NativePlugins;

    public class InternetConnectivityChecker : MonoBehaviour
    {
        /// <summary>
        /// Queries the plugin on every read, so it gives a value even before any change event has
        /// fired.
        /// </summary>
        public bool IsConnectedToInternet => NPBinding.NetworkConnectivity.IsConnected;
        public event System.Action<bool> OnConnectionStatusChanged;

        private static InternetConnectivityChecker instance;

        public static InternetConnectivityChecker Instance
        {
            get
            {
                // Unity's overloaded truth test treats a destroyed object as missing, so the scene
                // is searched again once the held instance is destroyed.
                if (!instance)
                {
                    // Finds an active object of this type in loaded scenes; if none exists, the
                    // warning is logged and callers receive null.
                    instance = (InternetConnectivityChecker)FindObjectOfType(typeof(InternetConnectivityChecker));
                    if (!instance)
                        Kilogger.Warn(
                            "There is no InternetConnectivityChecker but one script is trying to access it");
                }

                return instance;
            }
        }

        private void Awake()
        {
            // Only the first instance to wake keeps the slot; a later one destroys its entire game
            // object, not just this component.
            if (instance != null)
            {
                if (instance != this)
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                instance = this;
            }
        }

        private void Start()
        {
            NPBinding.NetworkConnectivity.Initialise();
        }

        private void OnEnable()
        {
            // The plugin event is static, so this handler is detached in OnDisable to stop a
            // disabled or destroyed component from still receiving it.
            NetworkConnectivity.NetworkConnectivityChangedEvent += NetworkConnectivityChangedEvent;
        }

        private void OnDisable()
        {
            NetworkConnectivity.NetworkConnectivityChangedEvent -= NetworkConnectivityChangedEvent;
        }

        private void NetworkConnectivityChangedEvent(bool _isConnected)
        {
            Kilogger.Debug("Connectivity status changed : " + _isConnected);

            // Guards the case where nothing has subscribed yet.
            if (OnConnectionStatusChanged != null)
            {
                OnConnectionStatusChanged(_isConnected);
            }
        }
    }
}
