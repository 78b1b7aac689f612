/*
 * Wraps the string-based language API of LocalizationServiceBase with a typed enum: each
 * LanguageEnum value is passed to the base as its ToString name, and the stored name is parsed
 * back into the enum on read.
 */
namespace quarefen.localization {
	using System;


    public class LocalizationServiceGeneric<LanguageEnum> : LocalizationServiceBase where LanguageEnum : struct, IConvertible {
        
        public LocalizationServiceGeneric() : base() {
        }

        protected override void DoInit() {
            
        }

        public LanguageEnum CurrentLanguage {
            get {
                // Enum.Parse throws if the stored name is not a member of LanguageEnum.
                return (LanguageEnum)Enum.Parse(typeof(LanguageEnum), this.currentLanguage);
            }
            set {
                this.SetLanguage(value);
            }
        }

        public void LoadLanguage(LanguageEnum language, Action callback) {
            base.LoadLanguage(language.ToString(), callback);
        }

        public void SetLanguage(LanguageEnum language) {
            base.SetLanguage(language.ToString());
        }
    }
}
