/*
 * Sends permission checks, permission requests and opening the app's settings to the
 * AndroidPermissionService taken from Services.Instance. During init it adds a
 * PermissionCallbackHandler to the agent's GameObject, so request results return through
 * OnPermissionResult to the callback stored by RequestPermission.
 */
using System;
using UnityEngine;
using quarefen.android.permissions;
using quarefen.VSS;

namespace quarefen.permissions {
	public class PermissionService : Service {
		static string GAMEOBJECT_HANDLER_NAME = "QuarefenPermissionHandler";

		protected override void DoInit ()
		{
			PermissionCallbackHandler handler = agent.gameObject.AddComponent<PermissionCallbackHandler>();
			handler.InitCallbackListener(OnPermissionResult);
			// The GameObject is renamed only after the handler component is attached and wired to
			// OnPermissionResult.
			agent.gameObject.name = GAMEOBJECT_HANDLER_NAME;
			
		}

        public bool GetPermissionStatus(PermissionType permission){
            AndroidPermissionService androidPermission = Services.Instance.GetService<AndroidPermissionService>();
            return androidPermission.CheckPermission(permission);
        }

		public void RequestPermission(PermissionType permission, Action<bool> callback){
			// Only one pending callback is kept. A second request made before the first result
			// arrives replaces it, and both results then go to the newer callback.
			OnPermissionRequestResultCallback = callback;
            AndroidPermissionService androidPermission = Services.Instance.GetService<AndroidPermissionService>();
            bool didFailRequest = !androidPermission.AskPermission(permission);
            // AskPermission returns false when the permission has no Android string. The callback
            // then gets false at once, and it also stays stored for any later result.
            if(didFailRequest){
                if(callback != null){
                    callback(false);
                }
            }
		}

		private void OnPermissionResult(bool granted){
			Debug.Log("Permission result is : " + granted);
			if(OnPermissionRequestResultCallback != null){
				OnPermissionRequestResultCallback(granted);
			}
		}

		public void OpenSettingsToApplication(){
            AndroidPermissionService androidPermission = Services.Instance.GetService<AndroidPermissionService>();
            androidPermission.OpenSettingsToApplication();
		}

		private Action<bool> OnPermissionRequestResultCallback;
	}
}
