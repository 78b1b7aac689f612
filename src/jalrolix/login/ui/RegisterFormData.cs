using System;

namespace quarefen.jalrolix.login.ui {
    public class RegisterFormData {

        /// <summary>
        /// Age threshold in years, counted on the calendar, leap days included.
        /// </summary>
        private const int MINIMUM_AGE = 13;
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
            // Default birthdate (year 1) is long past, so an unset date never needs consent.
            get { return DateTime.Now < birthdate.AddYears(MINIMUM_AGE); }
        }
    }
}
