#if UNITY_EDITOR || UNITY_ANDROID
using System;
using UnityEngine;
using quarefen.VSS;
using quarefen.permissions;

namespace quarefen.android.permissions {
    public class AndroidPermissions {
		public AndroidPermissions() {

		}

		public static string GROUP_CALENDAR = "android.permission-group.CALENDAR";

		public static string GROUP_CAMERA = "android.permission-group.CAMERA";

		public static string GROUP_CONTACTS = "android.permission-group.CONTACTS";

		public static string GROUP_LOCATION = "android.permission-group.LOCATION";

		public static string GROUP_MICROPHONE = "android.permission-group.MICROPHONE";

		public static string GROUP_PHONE = "android.permission-group.PHONE";

		public static string GROUP_SENSORS = "android.permission-group.SENSORS";

		public static string GROUP_SMS = "android.permission-group.SMS";

		public static string GROUP_STORAGE = "android.permission-group.STORAGE";

		public static string ACCESS_CHECKIN_PROPERTIES = "android.permission.ACCESS_CHECKIN_PROPERTIES";

		public static string ACCESS_COARSE_LOCATION = "android.permission.ACCESS_COARSE_LOCATION";

		public static string ACCESS_FINE_LOCATION = "android.permission.ACCESS_FINE_LOCATION";

		public static string ACCESS_LOCATION_EXTRA_COMMANDS = "android.permission.ACCESS_LOCATION_EXTRA_COMMANDS";

		public static string ACCESS_NETWORK_STATE = "android.permission.ACCESS_NETWORK_STATE";

		public static string ACCESS_NOTIFICATION_POLICY = "android.permission.ACCESS_NOTIFICATION_POLICY";

		public static string ACCESS_WIFI_STATE = "android.permission.ACCESS_WIFI_STATE";

		public static string ACCOUNT_MANAGER = "android.permission.ACCOUNT_MANAGER";

		public static string ADD_VOICEMAIL = "com.android.voicemail.permission.ADD_VOICEMAIL";

		public static string ANSWER_PHONE_CALLS = "android.permission.ANSWER_PHONE_CALLS";

		public static string BATTERY_STATS = "android.permission.BATTERY_STATS";

		public static string BIND_ACCESSIBILITY_SERVICE = "android.permission.BIND_ACCESSIBILITY_SERVICE";

		public static string BIND_APPWIDGET = "android.permission.BIND_APPWIDGET";

		public static string BIND_AUTOFILL_SERVICE = "android.permission.BIND_AUTOFILL_SERVICE";

		public static string BIND_CARRIER_MESSAGING_SERVICE = "android.permission.BIND_CARRIER_MESSAGING_SERVICE";

		public static string BIND_CARRIER_SERVICES = "android.permission.BIND_CARRIER_SERVICES";

		public static string BIND_CHOOSER_TARGET_SERVICE = "android.permission.BIND_CHOOSER_TARGET_SERVICE";

		public static string BIND_CONDITION_PROVIDER_SERVICE = "android.permission.BIND_CONDITION_PROVIDER_SERVICE";

		public static string BIND_DEVICE_ADMIN = "android.permission.BIND_DEVICE_ADMIN";

		public static string BIND_DREAM_SERVICE = "android.permission.BIND_DREAM_SERVICE";

		public static string BIND_INCALL_SERVICE = "android.permission.BIND_INCALL_SERVICE";

		public static string BIND_INPUT_METHOD = "android.permission.BIND_INPUT_METHOD";

		public static string BIND_MIDI_DEVICE_SERVICE = "android.permission.BIND_MIDI_DEVICE_SERVICE";

		public static string BIND_NFC_SERVICE = "android.permission.BIND_NFC_SERVICE";

		public static string BIND_NOTIFICATION_LISTENER_SERVICE = "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE";

		public static string BIND_PRINT_SERVICE = "android.permission.BIND_PRINT_SERVICE";

		public static string BIND_QUICK_SETTINGS_TILE = "android.permission.BIND_QUICK_SETTINGS_TILE";

		public static string BIND_REMOTEVIEWS = "android.permission.BIND_REMOTEVIEWS";

		public static string BIND_SCREENING_SERVICE = "android.permission.BIND_SCREENING_SERVICE";

		public static string BIND_TELECOM_CONNECTION_SERVICE = "android.permission.BIND_TELECOM_CONNECTION_SERVICE";

		public static string BIND_TEXT_SERVICE = "android.permission.BIND_TEXT_SERVICE";

		public static string BIND_TV_INPUT = "android.permission.BIND_TV_INPUT";

		public static string BIND_VISUAL_VOICEMAIL_SERVICE = "android.permission.BIND_VISUAL_VOICEMAIL_SERVICE";

		public static string BIND_VOICE_INTERACTION = "android.permission.BIND_VOICE_INTERACTION";

		public static string BIND_VPN_SERVICE = "android.permission.BIND_VPN_SERVICE";

		public static string BIND_VR_LISTENER_SERVICE = "android.permission.BIND_VR_LISTENER_SERVICE";

		public static string BIND_WALLPAPER = "android.permission.BIND_WALLPAPER";

		public static string BLUETOOTH = "android.permission.BLUETOOTH";

		public static string BLUETOOTH_ADMIN = "android.permission.BLUETOOTH_ADMIN";

		public static string BLUETOOTH_PRIVILEGED = "android.permission.BLUETOOTH_PRIVILEGED";

		public static string BODY_SENSORS = "android.permission.BODY_SENSORS";

		public static string BROADCAST_PACKAGE_REMOVED = "android.permission.BROADCAST_PACKAGE_REMOVED";

		public static string BROADCAST_SMS = "android.permission.BROADCAST_SMS";

		public static string BROADCAST_STICKY = "android.permission.BROADCAST_STICKY";

		public static string BROADCAST_WAP_PUSH = "android.permission.BROADCAST_WAP_PUSH";

		public static string CALL_PHONE = "android.permission.CALL_PHONE";

		public static string CALL_PRIVILEGED = "android.permission.CALL_PRIVILEGED";

		public static string CAMERA = "android.permission.CAMERA";

		public static string CAPTURE_AUDIO_OUTPUT = "android.permission.CAPTURE_AUDIO_OUTPUT";

		public static string CAPTURE_SECURE_VIDEO_OUTPUT = "android.permission.CAPTURE_SECURE_VIDEO_OUTPUT";

		public static string CAPTURE_VIDEO_OUTPUT = "android.permission.CAPTURE_VIDEO_OUTPUT";

		public static string CHANGE_COMPONENT_ENABLED_STATE = "android.permission.CHANGE_COMPONENT_ENABLED_STATE";

		public static string CHANGE_CONFIGURATION = "android.permission.CHANGE_CONFIGURATION";

		public static string CHANGE_NETWORK_STATE = "android.permission.CHANGE_NETWORK_STATE";

		public static string CHANGE_WIFI_MULTICAST_STATE = "android.permission.CHANGE_WIFI_MULTICAST_STATE";

		public static string CHANGE_WIFI_STATE = "android.permission.CHANGE_WIFI_STATE";

		public static string CLEAR_APP_CACHE = "android.permission.CLEAR_APP_CACHE";

		public static string CONTROL_LOCATION_UPDATES = "android.permission.CONTROL_LOCATION_UPDATES";

		public static string DELETE_CACHE_FILES = "android.permission.DELETE_CACHE_FILES";

		public static string DELETE_PACKAGES = "android.permission.DELETE_PACKAGES";

		public static string DIAGNOSTIC = "android.permission.DIAGNOSTIC";

		public static string DISABLE_KEYGUARD = "android.permission.DISABLE_KEYGUARD";

		public static string DUMP = "android.permission.DUMP";

		public static string EXPAND_STATUS_BAR = "android.permission.EXPAND_STATUS_BAR";

		public static string FACTORY_TEST = "android.permission.FACTORY_TEST";

		public static string GET_ACCOUNTS = "android.permission.GET_ACCOUNTS";

		public static string GET_ACCOUNTS_PRIVILEGED = "android.permission.GET_ACCOUNTS_PRIVILEGED";

		public static string GET_PACKAGE_SIZE = "android.permission.GET_PACKAGE_SIZE";

		public static string GET_TASKS = "android.permission.GET_TASKS";

		public static string GLOBAL_SEARCH = "android.permission.GLOBAL_SEARCH";

		public static string INSTALL_LOCATION_PROVIDER = "android.permission.INSTALL_LOCATION_PROVIDER";

		public static string INSTALL_PACKAGES = "android.permission.INSTALL_PACKAGES";

		public static string INSTALL_SHORTCUT = "com.android.launcher.permission.INSTALL_SHORTCUT";

		public static string INSTANT_APP_FOREGROUND_SERVICE = "android.permission.INSTANT_APP_FOREGROUND_SERVICE";

		public static string INTERNET = "android.permission.INTERNET";

		public static string KILL_BACKGROUND_PROCESSES = "android.permission.KILL_BACKGROUND_PROCESSES";

		public static string LOCATION_HARDWARE = "android.permission.LOCATION_HARDWARE";

		public static string MANAGE_DOCUMENTS = "android.permission.MANAGE_DOCUMENTS";

		public static string MANAGE_OWN_CALLS = "android.permission.MANAGE_OWN_CALLS";

		public static string MASTER_CLEAR = "android.permission.MASTER_CLEAR";

		public static string MEDIA_CONTENT_CONTROL = "android.permission.MEDIA_CONTENT_CONTROL";

		public static string MODIFY_AUDIO_SETTINGS = "android.permission.MODIFY_AUDIO_SETTINGS";

		public static string MODIFY_PHONE_STATE = "android.permission.MODIFY_PHONE_STATE";

		public static string MOUNT_FORMAT_FILESYSTEMS = "android.permission.MOUNT_FORMAT_FILESYSTEMS";

		public static string MOUNT_UNMOUNT_FILESYSTEMS = "android.permission.MOUNT_UNMOUNT_FILESYSTEMS";

		public static string NFC = "android.permission.NFC";

		public static string PACKAGE_USAGE_STATS = "android.permission.PACKAGE_USAGE_STATS";

		public static string PERSISTENT_ACTIVITY = "android.permission.PERSISTENT_ACTIVITY";

		public static string PROCESS_OUTGOING_CALLS = "android.permission.PROCESS_OUTGOING_CALLS";

		public static string READ_CALENDAR = "android.permission.READ_CALENDAR";

		public static string READ_CALL_LOG = "android.permission.READ_CALL_LOG";

		public static string READ_CONTACTS = "android.permission.READ_CONTACTS";

		public static string READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";

		public static string READ_FRAME_BUFFER = "android.permission.READ_FRAME_BUFFER";

		public static string READ_INPUT_STATE = "android.permission.READ_INPUT_STATE";

		public static string READ_LOGS = "android.permission.READ_LOGS";

		public static string READ_PHONE_NUMBERS = "android.permission.READ_PHONE_NUMBERS";

		public static string READ_PHONE_STATE = "android.permission.READ_PHONE_STATE";

		public static string READ_SMS = "android.permission.READ_SMS";

		public static string READ_SYNC_SETTINGS = "android.permission.READ_SYNC_SETTINGS";

		public static string READ_SYNC_STATS = "android.permission.READ_SYNC_STATS";

		public static string READ_VOICEMAIL = "com.android.voicemail.permission.READ_VOICEMAIL";

		public static string REBOOT = "android.permission.REBOOT";

		public static string RECEIVE_BOOT_COMPLETED = "android.permission.RECEIVE_BOOT_COMPLETED";

		public static string RECEIVE_MMS = "android.permission.RECEIVE_MMS";

		public static string RECEIVE_SMS = "android.permission.RECEIVE_SMS";

		public static string RECEIVE_WAP_PUSH = "android.permission.RECEIVE_WAP_PUSH";

		public static string RECORD_AUDIO = "android.permission.RECORD_AUDIO";

		public static string REORDER_TASKS = "android.permission.REORDER_TASKS";

		public static string REQUEST_COMPANION_RUN_IN_BACKGROUND = "android.permission.REQUEST_COMPANION_RUN_IN_BACKGROUND";

		public static string REQUEST_COMPANION_USE_DATA_IN_BACKGROUND = "android.permission.REQUEST_COMPANION_USE_DATA_IN_BACKGROUND";

		public static string REQUEST_DELETE_PACKAGES = "android.permission.REQUEST_DELETE_PACKAGES";

		public static string REQUEST_IGNORE_BATTERY_OPTIMIZATIONS = "android.permission.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";

		public static string REQUEST_INSTALL_PACKAGES = "android.permission.REQUEST_INSTALL_PACKAGES";

		public static string RESTART_PACKAGES = "android.permission.RESTART_PACKAGES";

		public static string SEND_RESPOND_VIA_MESSAGE = "android.permission.SEND_RESPOND_VIA_MESSAGE";

		public static string SEND_SMS = "android.permission.SEND_SMS";

		public static string SET_ALARM = "com.android.alarm.permission.SET_ALARM";

		public static string SET_ALWAYS_FINISH = "android.permission.SET_ALWAYS_FINISH";

		public static string SET_ANIMATION_SCALE = "android.permission.SET_ANIMATION_SCALE";

		public static string SET_DEBUG_APP = "android.permission.SET_DEBUG_APP";

		public static string SET_PREFERRED_APPLICATIONS = "android.permission.SET_PREFERRED_APPLICATIONS";

		public static string SET_PROCESS_LIMIT = "android.permission.SET_PROCESS_LIMIT";

		public static string SET_TIME = "android.permission.SET_TIME";

		public static string SET_TIME_ZONE = "android.permission.SET_TIME_ZONE";

		public static string SET_WALLPAPER = "android.permission.SET_WALLPAPER";

		public static string SET_WALLPAPER_HINTS = "android.permission.SET_WALLPAPER_HINTS";

		public static string SIGNAL_PERSISTENT_PROCESSES = "android.permission.SIGNAL_PERSISTENT_PROCESSES";

		public static string STATUS_BAR = "android.permission.STATUS_BAR";

		public static string SYSTEM_ALERT_WINDOW = "android.permission.SYSTEM_ALERT_WINDOW";

		public static string TRANSMIT_IR = "android.permission.TRANSMIT_IR";

		public static string UNINSTALL_SHORTCUT = "com.android.launcher.permission.UNINSTALL_SHORTCUT";

		public static string UPDATE_DEVICE_STATS = "android.permission.UPDATE_DEVICE_STATS";

		public static string USE_FINGERPRINT = "android.permission.USE_FINGERPRINT";

		public static string USE_SIP = "android.permission.USE_SIP";

		public static string VIBRATE = "android.permission.VIBRATE";

		public static string WAKE_LOCK = "android.permission.WAKE_LOCK";

		public static string WRITE_APN_SETTINGS = "android.permission.WRITE_APN_SETTINGS";

		public static string WRITE_CALENDAR = "android.permission.WRITE_CALENDAR";

		public static string WRITE_CALL_LOG = "android.permission.WRITE_CALL_LOG";

		public static string WRITE_CONTACTS = "android.permission.WRITE_CONTACTS";

		public static string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

		public static string WRITE_GSERVICES = "android.permission.WRITE_GSERVICES";

		public static string WRITE_SECURE_SETTINGS = "android.permission.WRITE_SECURE_SETTINGS";

		public static string WRITE_SETTINGS = "android.permission.WRITE_SETTINGS";

		public static string WRITE_SYNC_SETTINGS = "android.permission.WRITE_SYNC_SETTINGS";

		public static string WRITE_VOICEMAIL = "com.android.voicemail.permission.WRITE_VOICEMAIL";
	}
}
#endif

namespace quarefen.android.permissions {
    // Android Permission Service
    public class AndroidPermissionService : quarefen.VSS.Service {
		#if UNITY_EDITOR || UNITY_ANDROID 
		private AndroidJavaClass kiloPermissionGranterClass;
		private AndroidJavaObject currentActivity;

		protected override void DoInit ()
		{
			kiloPermissionGranterClass = new AndroidJavaClass("com.quarefen.android.perrmissionchecker.PermissionChecker");
			AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}

		private string GetPermissionString(PermissionType permission){
			string permissionString = string.Empty;
			switch (permission)
			{
				case PermissionType.Camera:
					permissionString = AndroidPermissions.CAMERA;
					break;
			}
			return permissionString;
		}

		public bool CheckPermission(PermissionType permission)
		{
			string permissionString = GetPermissionString(permission);
			if(permissionString != string.Empty){
				Debug.Log("Checking permission " + permissionString);
				return kiloPermissionGranterClass.CallStatic<bool>("IsPermissionGranted", currentActivity, permissionString);
			}
			return false;
		}

		public bool ShouldShowRequestReason(PermissionType permission){
			string permissionString = GetPermissionString(permission);
			if(permissionString != string.Empty){
				return kiloPermissionGranterClass.CallStatic<bool>("ShouldShowRequestReason", currentActivity, permissionString);
			}
			return false;
		}

		public bool AskPermission(PermissionType permission){
			string permissionString = GetPermissionString(permission);
			if(permissionString != string.Empty){
				int randomNumber = UnityEngine.Random.Range(0,100000000);
				kiloPermissionGranterClass.CallStatic("AskPermission", currentActivity, permissionString, randomNumber);
				return true;
			}
			return false;
		}

		public void OpenSettingsToApplication(){
			kiloPermissionGranterClass.CallStatic("OpenSettingsApplicationToPackage", currentActivity);
		}
		#endif
    }
}
