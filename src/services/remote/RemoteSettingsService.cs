using UnityEngine;
using quarefen.VSS;

namespace quarefen.services.remote {
    public class RemoteSettingsService : Service<RemoteSettingsServiceData>
	{

		public RemoteObject this[string key] {
			get {
				if(data == null){
					return null;
				}
				return data.remotes.Find(ro => ro.name == key);
			}
		}

		protected override void DoInit ()
		{
			if (data == null) {
				return;
			}
			foreach (RemoteObject remote in data.remotes) {
				remote.SetDefaultValue ();
			}
			if (data.UseUnityRemoteSettings) {
                #if UNITY_ANDROID || UNITY_IOS || UNITY_TVOS
                RemoteSettings.Updated += HandleRemoteUpdate;
                #endif
			}
		}

		void HandleRemoteUpdate ()
		{
			foreach (RemoteObject remote in data.remotes) {
				switch (remote.type) {
				case RemoteSettingsType.BOOL:
					bool tempBool = false;
					bool.TryParse (remote.defaultValue, out tempBool);
					remote.Value = RemoteSettings.GetBool (remote.name, tempBool);
					break;
				case RemoteSettingsType.FLOAT:
					float tempFloat = 0;
					float.TryParse (remote.defaultValue, out tempFloat);
					remote.Value = RemoteSettings.GetFloat (remote.name, tempFloat);
					break;
				case RemoteSettingsType.INT:
					int tempInt = 0;
					int.TryParse (remote.defaultValue, out tempInt);
					remote.Value = RemoteSettings.GetInt (remote.name, tempInt);
					break;
				case RemoteSettingsType.STRING:
               		remote.Value = RemoteSettings.GetString (remote.name, remote.defaultValue);
					break;
				}
			}
		}
	}
}
