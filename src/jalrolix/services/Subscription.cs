/*
 * Handles registration: it checks whether a login or mail is already taken and submits the sign-up
 * form. All three go as JSON POSTs through RESTService to URIs held in SubscriptionServiceData.
 * The models namespace holds the JSON shapes. In debug builds a mocked flag makes both
 * availability checks answer "not used" without a network call. Subscribe maps RegisterFormData to
 * REST_SubscriptionData, and OnSubscribeResponse folds transport errors and server refusals into
 * one result with a flag and an error.
 */
using System;

namespace quarefen.jalrolix.services
{
    using quarefen.jalrolix.commons;
    using quarefen.jalrolix.login;
    using quarefen.jalrolix.login.ui;
    using quarefen.jalrolix.services.models;
    using quarefen.VSS;
    using UnityEngine;

    namespace models
    {
        /// <summary>
        /// JsonUtility writes public fields under their own names, so these names are the keys the
        /// server receives.
        /// </summary>
        [Serializable]
        public class REST_SubscriptionData
        {
            public string firstname;
            public string lastname;
            public string mail;
            public string pseudo;
            public string password;
            public string mail_parents;
            /// <summary>
            /// Sent as the string "1" or "0", not as a JSON boolean.
            /// </summary>
            public string parental_auth;
            public string birthdate;
        }

        [Serializable]
        public class REST_SubscriptionResponse
        {
            public bool success;
            public string error_description;
        }

        [Serializable]
        public class REST_Login
        {
            public string pseudo;
        }

        [Serializable]
        public class REST_Mail
        {
            public string mail;
        }

        [Serializable]
        public class REST_IsLoginUsed
        {
            public bool alreadyexist;
        }

        [Serializable]
        public class REST_IsMailUsed
        {
            public bool alreadyexist;
        }
    }


    [Serializable]
    [CreateAssetMenu(menuName = "Huby/Services/Register Service Data")]
    public class SubscriptionServiceData : ServiceData
    {
        [Header("Testing")]
        [SerializeField] private bool isMocked;

        /// <summary>
        /// Always false outside development builds, whatever the serialized flag holds.
        /// </summary>
        public bool IsMocked { 
            get 
            {
                return Debug.isDebugBuild ? isMocked : false;
            } 
        }

        /// <summary>
        /// Relative to the API root; RESTService prefixes api_version before resolving.
        /// </summary>
        public string subscribeUri = "/suscribe";
        public string isLoginUsedUri = "/pseudo_already_exist";
        public string isMailUsedUri = "/mail_already_exist";
    }

    public class SubscriptionService : Service<SubscriptionServiceData>
    {
        protected override void DoInit()
        {
        }

        public void IsLoginUsed(string login, Action<bool> callback)
        {
            Debug.Log("SUBSCRIPTION SERVICE :: IS LOGIN USED");
            var restService = Services.Instance.GetService<RESTService>();
            if (this.data.IsMocked)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                // Uses the JSON overload with its default POST.
                restService.MakeApiRequest<REST_Login, REST_IsLoginUsed>(
                data.isLoginUsedUri
                , new REST_Login { pseudo = login },
                (success, response, error) =>
                {
                    if (callback == null)
                    {
                        return;
                    }

                    // A failed request reports false, the same answer as a free login.
                    if (!success)
                    {
                        callback(false);
                    }
                    else
                    {
                        callback(response.alreadyexist);
                    }
                });
            }
        }

        public void IsMailUsed(string email, Action<bool> callback)
        {
            Debug.Log("SUBSCRIPTION SERVICE :: IS MAIL USED");
            var restService = Services.Instance.GetService<RESTService>();
            if (this.data.IsMocked)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                restService.MakeApiRequest<REST_Mail, REST_IsMailUsed>(
                data.isMailUsedUri
                , new REST_Mail { mail = email },
                (success, response, error) =>
                {
                    if (callback == null)
                    {
                        return;
                    }

                    if (!success)
                    {
                        // As for logins, a failed request reads as "not used".
                        callback(false);
                    }
                    else
                    {
                        callback(response.alreadyexist);
                    }
                });
            }
        }

        /// <summary>
        /// Not affected by IsMocked: the sign-up request is always sent.
        /// </summary>
        public void Subscribe(RegisterFormData registerFormData, Action<bool, REST_Error> callback)
        {
            Debug.Log("SUBSCRIPTION SERVICE :: SUBSCRIBE");
            RESTService restService = Services.Instance.GetService<RESTService>();

            var subscriptionData = new REST_SubscriptionData
            {
                firstname = registerFormData.firstname,
                lastname = registerFormData.lastname,
                mail = registerFormData.mail,
                pseudo = registerFormData.login,
                password = registerFormData.password,
                birthdate = registerFormData.birthdate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                mail_parents = registerFormData.parentalMail == string.Empty ? "parent@parent.example" : registerFormData.parentalMail,
                parental_auth = registerFormData.NeedParentalAuth ? "1" : "0"
            };
            restService.MakeApiRequest<REST_SubscriptionData, REST_SubscriptionResponse>
                (data.subscribeUri
                , subscriptionData
                , (success, response, error) =>
                {
                    OnSubscribeResponse(callback, success, response, error);
                });
        }

        /// <summary>
        /// A response whose success flag is false is a refusal, with its description as the error.
        /// </summary>
        private void OnSubscribeResponse(Action<bool, REST_Error> callback
            , bool success
            , REST_SubscriptionResponse response
            , REST_Error error)
        {
            Debug.Log("SUBSCRIPTION SERVICE :: ON SUBSCRIBE RESPONSE");
            if (!success || !response.success)
            {
                // When the request itself failed, RESTService's error is passed on. When it
                // succeeded but was refused, error is null and a new REST_Error carries the
                // server's description.
                callback(false, error ?? new REST_Error { error_description = response.error_description });
                return;
            }

            callback(true, null);
        }
    }
}
