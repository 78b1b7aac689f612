using System;

namespace quarefen.jalrolix.login.ui {
    public class RegisterFormData {

        /// <summary>
        /// Age threshold in days: 4745 = 13 × 365, leap days not counted.
        /// </summary>
        private const double MINIMUM_AGE = 4745;
        public string login;
        public string password;
        public string mail;
        public DateTime birthdate;
        public string firstname;
        public string lastname;
        public string address;
        public bool parentalAuth;
        public string parentalMail;

        public bool NeedParentalAuth {
            // Default birthdate (year 1) gives a huge span, so an unset date never needs consent.
            get { return (DateTime.Now - birthdate).TotalDays <  MINIMUM_AGE; }
        }
    }
}
