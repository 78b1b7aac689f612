/*
 * Editor-created asset holding REST server hosts, API version path, application credentials, token
 * path and timeout values.
 */
using UnityEngine;

namespace quarefen.jalrolix.services
{
    [CreateAssetMenu(menuName = "Huby/Services/REST")]
    public class RESTData : quarefen.VSS.ServiceData
    {
        public string auth_server_hostname = "https://auth.game-api.example";
        public string api_server_hostname = "https://api.game-api.example";
        public string api_version = "/v1";
        public string appId = "YOUR_APP_ID";
        public string appPassword = "YOUR_APP_PASSWORD";
        public string tokenUri = "/token.php";
        public int connectionTimeout = 20;
        public int timeout = 60;
    }
}
