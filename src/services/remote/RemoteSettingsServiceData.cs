/*
 * Asset, created from the Services menu, that lists the remote settings and holds flags for their
 * sources and a debug mode.
 */
using System.Collections.Generic;
using quarefen.VSS;
using UnityEngine;

namespace quarefen.services.remote {

    [CreateAssetMenu(menuName = "Services/Remote Settings Service Data")]
    public class RemoteSettingsServiceData : ServiceData {
        public List<RemoteObject> remotes;
		public bool UseUnityRemoteSettings;
		public bool UseFirebaseRemoteSettings;
        public bool IsDebug;

    }

}
