namespace quarefen.localization {
	using System;
	using quarefen.VSS;

	/// <summary>
	/// Holds the current language by name; LoadLanguage makes a language current and calls back.
	/// </summary>
	public abstract class LocalizationServiceBase : Service {
		protected string currentLanguage;

		public void LoadLanguage(string language, Action callback) {
			SetLanguage(language);
			callback?.Invoke();
		}

		public void SetLanguage(string language) {
			this.currentLanguage = language;
		}
	}
}
