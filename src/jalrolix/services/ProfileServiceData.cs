/*
 * Editor-created settings asset for ProfileService. It holds the avatar and clan lookup tables,
 * request paths and testing switches that take effect only in debug builds.
 */
using System;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.VSS;
using UnityEngine;


namespace quarefen.jalrolix.services
{
    [Serializable]
    [CreateAssetMenu(menuName = "Huby/Services/Player Service Data")]
    public class ProfileServiceData : ServiceData
    {
        public HubyAvatars avatars;
        public HubyClans clans;
        public Deltas deltas;
        /// <summary>
        /// Path that GetProfile passes to RESTService.MakeApiRequest for the profile GET.
        /// </summary>
        public string profileUri = "/profile";
        public string subscribeUri = "/subscribe";

        [Header("Testing")]
        [SerializeField] private bool forceFailProfileRetrieve;
        [SerializeField] private bool mockTrophies;

        /// <summary>
        /// Limits the inspector slider to 0–20 mock trophies.
        /// </summary>
        [Range(0, 20)]
        public int mockedTrophiesCount = 7;

        /// <summary>
        /// Outside a debug build this is false whatever the serialized flag says, so release builds
        /// never take the forced-failure path.
        /// </summary>
        public bool ForceFailProfileRetrieve { get { return Debug.isDebugBuild ? this.forceFailProfileRetrieve : false; } }

        public bool MockTrophies { get { return Debug.isDebugBuild ? this.mockTrophies : false; } }
    }
}
