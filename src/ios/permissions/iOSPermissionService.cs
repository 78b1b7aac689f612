#if UNITY_EDITOR || UNITY_IOS
using UnityEngine;
using quarefen.VSS;
using quarefen.permissions;

namespace quarefen.ios.permissions {
    public class iOSPermissionService : Service {
        protected override void DoInit ()
		{

		}

		public bool CheckPermission(PermissionType permission){
			return true;
		}

		public bool AskPermission(PermissionType permission){
			return true;
		}
		public void OpenSettingsApplication(){
			
		}
    }
}
#endif
