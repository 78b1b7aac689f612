/*
 * Editor-created settings for ReconService: card table, scan POST path, accepted scan host and
 * debug-only mock switches.
 */
using System;
using quarefen.jalrolix.commons.models;
using UnityEngine;


namespace quarefen.jalrolix.services
{
    [Serializable]
    [CreateAssetMenu(menuName = "Huby/Services/Recon Service Data")]
    public class ReconServiceData : quarefen.VSS.ServiceData
    {
        public Deltas deltas;
        public string actionURI = "/scans";
        /// <summary>
        /// Compared with Uri.Host, so it holds a bare host name with no scheme or path.
        /// </summary>
        public string verificationHost = "www.card-scan.example";

        [Header("Testing")]
        [SerializeField]
        private bool isMocked;

        [SerializeField]
        private bool forceFailRecon;

        public bool IsMocked { get { return Debug.isDebugBuild ? isMocked : false; } }

        /// <summary>
        /// This is true only in a debug build with mocking on and the flag set. It only affects the
        /// mocked reply.
        /// </summary>
        public bool ForceFailRecon { get { return Debug.isDebugBuild ? IsMocked ? forceFailRecon : false : false; } }
    }
}
