/*
 * Turns a result message from a string into a bool and passes it to the one callback set through
 * InitCallbackListener. Setting a new callback replaces the earlier one.
 */
using System;
using UnityEngine;

namespace quarefen.permissions {
    public class PermissionCallbackHandler : MonoBehaviour  {
        static string GRANTED = "GRANTED";
        Action<bool> permissionGrantedCallback;

        public void InitCallbackListener(Action<bool> callback){
            permissionGrantedCallback = callback;
        }

        private void permissionRequestCallbackInternal(string message){
            // Only the exact text GRANTED counts as granted. Any other message, including null,
            // reports false.
            var granted = message == GRANTED;
            if(permissionGrantedCallback != null){
                permissionGrantedCallback(granted);
            }
        }
    }
}
