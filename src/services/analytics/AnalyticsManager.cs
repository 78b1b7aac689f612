/*
 * Sends analytics events to whichever providers are switched on. The switches are read from remote
 * settings at init and fall back to the values stored in the data asset. Callers build
 * AnalyticsEvent subclasses that supply a key and a value dictionary. SendEvent refreshes the
 * optional Header, then passes the event to each enabled provider in turn. The Unity path merges
 * the header's values into the event's values before calling Analytics.CustomEvent. A session
 * event can be stored and later sent through the same path.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;
using UnityEngine.Analytics ;

namespace quarefen.services.analytics {
	/// <summary>
	/// Subclasses supply EventKey and Values, and the implicit bool conversion lets callers write
	/// if (ae) as a null test.
	/// </summary>
	public abstract class AnalyticsEvent {
		public abstract string EventKey { get; }
		public abstract Dictionary<string , object> Values { get; }
		protected string FormatStringForFirebase (string s) {
			return s.Replace (' ' , '_');
		}
		protected string BoolToString (bool b) {
			return b ? "true" : "false";
		}
		public static implicit operator bool (AnalyticsEvent ae) {
			return ae != null;
		}
		/// <summary>
		/// The event's pairs are added with Add into the dictionary returned by header.Values,
		/// which throws if the event repeats a header key. With no header, the event's own values
		/// are returned unchanged.
		/// </summary>
		public Dictionary<string , object> ValuesWithHeader (AnalyticsEvent header) {
			if (header) {

				Dictionary<string , object> header_values = header.Values;
				foreach (var value in this.Values) {
					header_values.Add (value.Key , value.Value);
				}
				return header_values;
			} else {
				return this.Values;
			}

		}

		/// <summary>
		/// Called on the Header before each send, so a subclass can refresh the values it will
		/// return.
		/// </summary>
		public virtual void UpdateEvent () {

		}
	}


	public class AnalyticsService:VSS.Service<AnalyticsServiceData> {

		protected override void DoInit () {
			remote.RemoteSettingsService remote_settings = VSS.Services.Instance.GetService<remote.RemoteSettingsService> ();
			// A remote setting, when present, overrides the asset: USE_FIREBASE_ANALYTICS set
			// remotely to false turns Firebase off even if the asset enables it. When the setting
			// is absent, the asset value is kept.
			data.useFirebaseAnalytics = remote_settings[AnalyticsServiceData.USE_FIREBASE_ANALYTICS] != null ? remote_settings[AnalyticsServiceData.USE_FIREBASE_ANALYTICS].GetBool () : data.useFirebaseAnalytics;
			data.useUnityAnalytics = remote_settings[AnalyticsServiceData.USE_UNITY_ANALYTICS] != null ? remote_settings[AnalyticsServiceData.USE_UNITY_ANALYTICS].GetBool () : data.useUnityAnalytics;
			data.useAmplitudeAnalytics = remote_settings[AnalyticsServiceData.USE_AMPLITUDE_ANALYTICS] != null ? remote_settings[AnalyticsServiceData.USE_AMPLITUDE_ANALYTICS].GetBool () : data.useAmplitudeAnalytics;
			if (data.useAmplitudeAnalytics) {
				InitialiseAmplitude ();
			}
		}

		void InitialiseAmplitude () {
		}


		#region SessionEvent
		/// <summary>
		/// Holding the session event lets it be set once and sent again later through SendEvent.
		/// </summary>
		public AnalyticsEvent SessionEvent { get; set; }

		public void SetSessionEvent (AnalyticsEvent ae) {
			SessionEvent = ae;
		}

		public void SendSessionEvent () {
			SendEvent (SessionEvent);
		}
		#endregion

		#region Header

		/// <summary>
		/// When set, it is refreshed before each send and its values are merged into events sent to
		/// Unity Analytics.
		/// </summary>
		public AnalyticsEvent Header { get; set; }

		#endregion

		#region UserProperties

		public void SetUserProperty (string key , int value) {
			Kilogger.Debug ("ANALYTICS MANAGER :: SETTING USER PROPERTY");
			if (data.useFirebaseAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
			}
			if (data.useUnityAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR UNITY NOT YET IMPLEMENTED");
			}
		}

		public void SetUserProperty (string key , string value) {
			Kilogger.Debug ("ANALYTICS MANAGER :: SETTING USER PROPERTY");
			if (data.useFirebaseAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
			}
			if (data.useUnityAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR UNITY NOT YET IMPLEMENTED");
			}
		}

		public void SetUserProperty (string key , double value) {
			Kilogger.Debug ("ANALYTICS MANAGER :: SETTING USER PROPERTY");
			if (data.useFirebaseAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
			}
			if (data.useUnityAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR UNITY NOT YET IMPLEMENTED");
			}
		}

		public void SetUserProperty (string key , float value) {
			Kilogger.Debug ("ANALYTICS MANAGER :: SETTING USER PROPERTY");
			if (data.useFirebaseAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
			}
			if (data.useUnityAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR UNITY NOT YET IMPLEMENTED");
			}
		}

		public void SetUserProperty (string key , long value) {
			Kilogger.Debug ("ANALYTICS MANAGER :: SETTING USER PROPERTY");
			if (data.useFirebaseAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR FIREBASE NOT YET IMPLEMENTED");
			}
			if (data.useUnityAnalytics) {
				Kilogger.Warn ("ANALYTICS MANAGER :: USER PROPERTIES FOR UNITY NOT YET IMPLEMENTED");
			}
		}
		#endregion

		#region PublicAPI

		public void SendEvent (AnalyticsEvent ae) {
			Kilogger.Debug ("ANALYTICS MANAGER :: SENDING ANALYTICS EVENT");
			// Uses the implicit bool conversion, so a null event is dropped before any provider is
			// called.
			if (!ae)
				return;

			if (Header) {
				Header.UpdateEvent ();
			}

			// Providers are checked independently, so with several flags on, the same event goes
			// once to each of them.
			if (data.useFirebaseAnalytics) {
				FirebaseAnalytics_SendEvent (ae);
			}
			if (data.useUnityAnalytics) {
				UnityAnalytics_SendEvent (ae);
			}
			if (data.useAmplitudeAnalytics) {
				AmplitudeAnalytics_SendEvent (ae);
			}
		}

		#endregion
		#region Internal

		public void UnityAnalytics_SendEvent (AnalyticsEvent ae) {
			// The result is only logged and is not returned to the caller.
			AnalyticsResult ar = Analytics.CustomEvent (ae.EventKey , ae.ValuesWithHeader(Header));
			Kilogger.Debug ("ANALYTICS MANAGER :: ANALYTICS SENT " + ar.ToString ());
		}

		public void FirebaseAnalytics_SendEvent (AnalyticsEvent ae) {
		}

		public void AmplitudeAnalytics_SendEvent (AnalyticsEvent ae) {
		}

		#endregion
		#region PrivateHelpers

		string FormatStringForFirebase (string s) {
			return s.Replace (' ' , '_');
		}

		#endregion

	}

	/// <summary>
	/// Asset holding the provider switches and the Amplitude key, and the constants name the remote
	/// settings that AnalyticsService.DoInit reads.
	/// </summary>
	[CreateAssetMenu (menuName = "Services/Analytics Service Data")]
	public class AnalyticsServiceData : quarefen.VSS.ServiceData {
		//REMOTE SETTINGS PARAMETERS NAMES
		public const string USE_UNITY_ANALYTICS = "USE_UNITY_ANALYTICS";
		public const string USE_FIREBASE_ANALYTICS = "USE_FIREBASE_ANALYTICS";
		public const string USE_AMPLITUDE_ANALYTICS = "USE_AMPLITUDE_ANALYTICS";


		/// <summary>
		/// These flags are defaults that remote settings can replace at init.
		/// </summary>
		[Header ("Analytics Providers")]
		public bool useUnityAnalytics;
		public bool useFirebaseAnalytics;
		public bool useAmplitudeAnalytics;
		[Header ("Amplitude data")]
		public string AmplitudeAPIKey;
	}
}
