/*
 * Wraps BestHTTP for the app's backend: a token endpoint on the auth server and JSON or form
 * requests to the versioned API server. The token is the shared state. Both Authenticate overloads
 * obtain it, one by a refresh grant from the saved token and one by a password grant. Each stores
 * it in memory and persists it through BinaryFileSaver, and every API request adds it as a Bearer
 * header when one is held. DoInit must run before any request because it builds both base URIs.
 * Every request's completion goes through OnRequestResponse, which turns transport failures, HTTP
 * error codes and unreadable bodies into a REST_Error with a false flag.
 */
using System;
using System.Collections.Generic;

namespace quarefen.jalrolix.services
{
    using BestHTTP;
    using BestHTTP.Authentication;
    using quarefen.jalrolix.services.models;
    using quarefen.saver;
    using quarefen.VSS;
    using UnityEngine;

    public class RESTService : Service<RESTData>
    {
        /// <summary>
        /// Both stay null until DoInit has run; building a request URI against a null base throws.
        /// </summary>
        private Uri authBaseUri;
        private Uri apiBaseUri;
        /// <summary>
        /// Null when logged out or when nothing was loaded; LoadToken replaces it with whatever the
        /// loader returns, even when loading failed.
        /// </summary>
        private REST_Token token;

        public REST_Token Token
        {
            get { return token; }
        }

        /// <summary>
        /// Only checks that an access token string is present; it does not look at expiry or ask
        /// the server.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return token != null && token.access_token != null;
            }
        }

        /// <summary>
        /// Persists the current token asynchronously; the outcome is only logged and the caller is
        /// never told whether it was written.
        /// </summary>
        public void SaveToken()
        {
            BinaryFileSaver<REST_Token> saver = new BinaryFileSaver<REST_Token>();
            saver.Save(agent, token, (success) => {
                if (success)
                {
                    Kilogger.Info("REST SERVICE ::  TOKEN SAVED");
                }
                else
                {
                    Kilogger.Warn("REST SERVICE :: TOKEN COULD NOT BE SAVED");
                }
            });
        }

        /// <summary>
        /// The in-memory token is set before the callback runs, so the callback can already read
        /// Token.
        /// </summary>
        public void LoadToken(Action<bool> callback)
        {
            BinaryFileSaver<REST_Token> saver = new BinaryFileSaver<REST_Token>();
            saver.Load(agent, (success, token) =>
            {
                this.token = token;
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        private void DeleteToken(Action callback)
        {
            BinaryFileSaver<REST_Token> saver = new BinaryFileSaver<REST_Token>();
            saver.Delete(agent, callback);
        }

        /// <summary>
        /// The Uri constructor throws if a configured hostname is not an absolute URI, which would
        /// stop the service's init.
        /// </summary>
        protected override void DoInit()
        {
            authBaseUri = new Uri(data.auth_server_hostname);
            apiBaseUri = new Uri(data.api_server_hostname);
        }

        /// <summary>
        /// Refresh flow: it first loads the saved token. Without a loaded token or its
        /// refresh_token it reports false without any network call. Otherwise it posts a refresh
        /// grant and, on success, replaces and re-saves the token.
        /// </summary>
        public void Authenticate(Action<bool> onAuthenticated)
        {
            Kilogger.Info("REST SERVICE :: AUTHENTICATE WITH TOKEN");

            LoadToken((success) => {
                if (!success)
                {
                    Kilogger.Warn("REST SERVICE :: NO TOKEN WAS LOADED");
                    onAuthenticated(false);
                    return;
                }

                if (token.refresh_token == null)
                {
                    Kilogger.Info("REST SERVICE :: LOCAL TOKEN HAS NO REFRESH TOKEN, AUTHENTICATION WILL FAIL");
                    onAuthenticated(false);
                    return;
                }

                Kilogger.Info("REST SERVICE :: TOKEN LOADED, AUTHENTICATING");
                string relativeUri = data.tokenUri;
                Action<bool, REST_Token, REST_Error> callback = (restSuccess, refreshedToken, error) => {
                    if (restSuccess)
                    {
                        Kilogger.Info("REST SERVICE :: AUTHENTICATION SUCCESS");

                        // Save the refreshed token
                        token = refreshedToken;
                        SaveToken();
                        if (onAuthenticated != null)
                        {
                            // success is the load result captured from the outer lambda, which is
                            // true on this path, so a successful refresh reports true.
                            onAuthenticated(success);
                        }
                    }
                    else
                    {
                        Kilogger.Warn("REST SERVICE ::  AUTHENTICATION FAILED");
                        if (onAuthenticated != null)
                        {
                            onAuthenticated(false);
                        }
                    }
                };
                Dictionary<string, string> postParams = new Dictionary<string, string>();
                postParams.Add("grant_type", "refresh_token");
                postParams.Add("refresh_token", token.refresh_token);
                MakeAuthRequest<REST_Token>(relativeUri
                , callback
                , postParams);
            });
        }

        /// <summary>
        /// Password flow: sends the login and password as a password grant. On success the returned
        /// token replaces the current one and is saved before the callback runs.
        /// </summary>
        public void Authenticate(AuthenticationData authData, Action<bool> onAuthenticated)
        {
            Kilogger.Info("REST SERVICE :: AUTHENTICATE WITH LOGIN");

            string relativeUri = data.tokenUri;
            Action<bool, REST_Token, REST_Error> callback = (success, token, error) => {
                if (success)
                {
                    Kilogger.Warn("REST SERVICE :: AUTHENTICATION SUCCESS");

                    this.token = token;
                    SaveToken();
                    if (onAuthenticated != null)
                    {
                        onAuthenticated(success);
                    }
                }
                else
                {
                    Kilogger.Warn("REST SERVICE ::  AUTHENTICATION FAILED");
                    if (onAuthenticated != null)
                    {
                        onAuthenticated(false);
                    }
                }
            };
            Dictionary<string, string> postParams = new Dictionary<string, string>();
            postParams.Add("grant_type", "password");
            postParams.Add("username", authData.login);
            postParams.Add("password", authData.password);
            MakeAuthRequest<REST_Token>(
                  relativeUri
                , callback
                , postParams);
        }

        /// <summary>
        /// Drops the token held in memory and removes the saved file.
        /// </summary>
        public void Logout(Action callback)
        {
            token = null;
            DeleteToken(callback);
        }

        /// <summary>
        /// Posts form fields to the auth server. The app's own id and password go as Basic
        /// credentials and no Bearer token is sent. Unlike the API requests, it sets no connect or
        /// total timeout of its own.
        /// </summary>
        public void MakeAuthRequest<T>(string relativeUri
            , Action<bool, T, REST_Error> callback
            , Dictionary<string, string> postParams)
        {
            OnRequestFinishedDelegate clientCallback = (originalRequest, response) =>
            {
                OnRequestResponse(originalRequest, response, callback);
            };
            // Standard Uri resolution: a relative path starting with "/" replaces any path on the
            // base, while one without it is appended after the base's last "/".
            HTTPRequest request = new HTTPRequest(new Uri(authBaseUri, relativeUri)
            , HTTPMethods.Post
            , clientCallback);

            request.Credentials = new Credentials(AuthenticationTypes.Basic, data.appId, data.appPassword);

            foreach (var param in postParams)
            {
                request.AddField(param.Key, param.Value);
            }

            request.Send();
        }

        /// <summary>
        /// Variant without a body, GET by default. Every API variant sends its completion to
        /// OnRequestResponse with the caller's callback.
        /// </summary>
        public void MakeApiRequest<T>(string relativeUri
            , Action<bool, T, REST_Error> callback
            , HTTPMethods method = HTTPMethods.Get)
        {
            OnRequestFinishedDelegate clientCallback = (originalRequest, response) =>
            {
                OnRequestResponse(originalRequest, response, callback);
            };

            // api_version is prefixed by plain string concatenation before resolving. If it were
            // "v2" and relativeUri "/stories", "v2/stories" would be resolved against apiBaseUri.
            Uri uri = new Uri(apiBaseUri, data.api_version + relativeUri);
            HTTPRequest request = new HTTPRequest(uri, method, clientCallback);

            // The header is added only when a token object is held, so calls made before
            // authentication go out without Authorization.
            if (token != null)
            {
                request.AddHeader("Authorization", "Bearer " + token.access_token);
            }

            // Both timeouts come from the service data and are read as seconds.
            request.ConnectTimeout = TimeSpan.FromSeconds(data.connectionTimeout);
            request.Timeout = TimeSpan.FromSeconds(data.timeout);
            request.Send();

            Kilogger.Debug("REST SERVICE :: REQUEST " + uri + ", " + method);
        }

        /// <summary>
        /// Form variant, POST by default; each entry of postParams becomes one form field.
        /// </summary>
        public void MakeApiRequest<T>(string relativeUri
            , Action<bool, T, REST_Error> callback
            , Dictionary<string, string> postParams
            , HTTPMethods method = HTTPMethods.Post)
        {
            OnRequestFinishedDelegate clientCallback = (originalRequest, response) =>
            {
                OnRequestResponse(originalRequest, response, callback);
            };

            Uri uri = new Uri(apiBaseUri, data.api_version + relativeUri);
            HTTPRequest request = new HTTPRequest(uri, method, clientCallback);

            if (token != null)
            {
                request.AddHeader("Authorization", "Bearer " + token.access_token);
            }

            foreach (var param in postParams)
            {
                request.AddField(param.Key, param.Value);
            }

            request.ConnectTimeout = TimeSpan.FromSeconds(data.connectionTimeout);
            request.Timeout = TimeSpan.FromSeconds(data.timeout);
            request.Send();

            Kilogger.Debug("REST SERVICE :: REQUEST " + uri + ", " + method);
        }

        /// <summary>
        /// JSON variant: requestContent is serialized with JsonUtility, encoded as UTF-8 and sent
        /// as the raw body with a JSON content type.
        /// </summary>
        public void MakeApiRequest<Req, Res>(string relativeUri
            , Req requestContent
            , Action<bool, Res, REST_Error> callback
            , HTTPMethods method = HTTPMethods.Post)
        {
            OnRequestFinishedDelegate clientCallback = (originalRequest, response) =>
            {
                OnRequestResponse(originalRequest, response, callback);
            };

            Uri uri = new Uri(apiBaseUri, data.api_version + relativeUri);
            HTTPRequest request = new HTTPRequest(uri, method, clientCallback);
            if (token != null)
            {
                request.AddHeader("Authorization", "Bearer " + token.access_token);
            }
            request.AddHeader("Content-Type", "application/json");
            var stringContent = Serialize(requestContent);
            var bytes = new System.Text.UTF8Encoding().GetBytes(stringContent);
            request.RawData = bytes;

            request.ConnectTimeout = TimeSpan.FromSeconds(data.connectionTimeout);
            request.Timeout = TimeSpan.FromSeconds(data.timeout);
            request.Send();

            Kilogger.Debug("REST SERVICE :: REQUEST " + uri + ", " + method);
        }

        /// <summary>
        /// Checks run in a fixed order: request state, then status 500 and above, then 400 and
        /// above, then deserialization of the body. Each failure calls back once with false and
        /// returns, so the callback runs at most once per request.
        /// </summary>
        private void OnRequestResponse<T>(HTTPRequest req, HTTPResponse resp, Action<bool, T, REST_Error> cb)
        {
            Kilogger.Debug("REST SERVICE :: REQUEST RESPONSE : " + req.Uri);
            string localError = string.Empty;
            switch (req.State)
            {
                case HTTPRequestStates.Finished:
                    break;
                case HTTPRequestStates.Error:
                    // The exception text and stack trace become localError. ErrorCallback uses it
                    // only when there is no response object.
                    localError = "REST SERVICE :: THE REQUEST FINISHED WITH AN ERROR " + (
                        req.Exception != null ?
                        req.Exception.Message + "\n" + req.Exception.StackTrace : "NO EXCEPTION");
                    Kilogger.Error(localError);
                    ErrorCallback(req, resp, cb, localError);
                    return;
                case HTTPRequestStates.Aborted:
                    localError = "REST SERVICE :: REQUEST WAS ABORTED";
                    Kilogger.Error(localError);
                    ErrorCallback(req, resp, cb, localError);
                    return;
                case HTTPRequestStates.ConnectionTimedOut:
                case HTTPRequestStates.TimedOut:
                    localError = "REST SERVICE :: REQUEST TIMED OUT";
                    Kilogger.Error(localError);
                    ErrorCallback(req, resp, cb, localError);
                    return;
            }

            // Make actual error handling
            if (resp.StatusCode >= 500)
            {
                Kilogger.Error("REST SERVICE :: SERVER ERROR " + resp.StatusCode);
                ErrorCallback(req, resp, cb, localError);
                return;
            }

            // The switch only picks a log line. Every 4xx code, listed or not, goes to
            // ErrorCallback.
            if (resp.StatusCode >= 400)
            {
                switch (resp.StatusCode)
                {
                    case 400:
                        Kilogger.Error("REST SERVICE :: CLIENT ERROR " + resp.StatusCode + " BAD REQUEST");
                        break;
                    case 401:
                        Kilogger.Error("REST SERVICE :: CLIENT ERROR " + resp.StatusCode + " UNAUTHORIZED");
                        break;
                    case 403:
                        Kilogger.Error("REST SERVICE :: CLIENT ERROR " + resp.StatusCode + " FORBIDDEN");
                        break;
                    case 404:
                        Kilogger.Error("REST SERVICE :: CLIENT ERROR " + resp.StatusCode + " NOT FOUND");
                        break;
                    case 405:
                        Kilogger.Error("REST SERVICE :: CLIENT ERROR " + resp.StatusCode + " METHOD NOT ALLOWED");
                        break;
                    case 406:
                        Kilogger.Error("REST SERVICE :: CLIENT ERROR " + resp.StatusCode + " NOT ACCEPTABLE");
                        break;
                    case 418:
                        Kilogger.Error("REST SERVICE :: CLIENT ERROR " + resp.StatusCode + " STOP USING TEAPOTS");
                        break;
                }
                ErrorCallback(req, resp, cb);
                return;
            }

            Debug.Log("REST SERVICE :: RESPONSE " + resp.StatusCode);

            // This is a success, try to deserialize content
            T response = Deserialize<T>(resp.DataAsText);
            // A null result covers a parse exception caught in Deserialize. The local error keeps
            // the real status code, for example 200, so callers can tell it from transport errors,
            // which use -1.
            if (response == null)
            {
                Kilogger.Error("REST SERVICE ::  COULD NOT DESERIALIZE RESPONSE");
                REST_Error error = new REST_Error()
                {
                    error = "Deserialization error",
                    error_description = "Message could not be deserialized",
                    status_code = resp.StatusCode,
                    uri = req.Uri.ToString()
                };
                if (cb != null)
                {
                    cb(false, default(T), error);
                }
            }
            else
            {
                if (cb != null)
                {
                    cb(true, response, null);
                }
            }

        }

        /// <summary>
        /// With a response, it reads the body as the server's REST_Error and falls back to "Unknown
        /// error" when that fails. It always overwrites uri and status_code. Without a response, as
        /// for timeouts or aborts, it builds an error with status -1 and localError as the
        /// description.
        /// </summary>
        private void ErrorCallback<T>(HTTPRequest req, HTTPResponse resp, Action<bool, T, REST_Error> cb
            , string localError = null)
        {
            if (resp != null)
            {
                var serverError = Deserialize<REST_Error>(resp.DataAsText);
                if (serverError == null)
                {
                    serverError = new REST_Error
                    {
                        error = "Unknown error",
                        error_description = string.Empty
                    };
                }
                serverError.uri = req.Uri.ToString();
                serverError.status_code = resp.StatusCode;

                Kilogger.Error(serverError);

                cb?.Invoke(false, default(T), serverError);
            }
            else
            {
                var error = new REST_Error
                {
                    status_code = -1,
                    error = "No response",
                    error_description = localError,
                    uri = req.Uri.ToString()
                };
                Kilogger.Error(error);

                cb?.Invoke(false, default(T), error);
            }
        }

        /// <summary>
        /// Swallows parse exceptions and returns default(T), which is null for the class types used
        /// here.
        /// </summary>
        private T Deserialize<T>(string json)
        {
            try
            {
                return JsonUtility.FromJson<T>(json);
            }
            catch (Exception e)
            {
                Kilogger.Error(e);
                return default(T);
            }
        }

        /// <summary>
        /// Returns null after logging when serialization throws.
        /// </summary>
        string Serialize<T>(T content)
        {
            try
            {
                return JsonUtility.ToJson(content);
            }
            catch (Exception e)
            {
                Kilogger.Error(e);

                return null;
            }
        }
    }

    
}
