/*
 * On Start, PlayerServiceTest authenticates through RESTService with fixed test credentials and
 * logs whether the login succeeded.
 */
using quarefen.VSS;
using UnityEngine;

namespace quarefen.jalrolix.services.test
{
    public class PlayerServiceTest : MonoBehaviour
    {
        private void Start()
        {
            RESTService rest = Services.Instance.GetService<RESTService>();

            // Authenticate reports a single bool. Only a success or error message is logged.
            rest.Authenticate(new AuthenticationData() { login = "demo_player", password = "YOUR_PASSWORD" }, (success) => {

                if (success)
                {
                    Debug.Log("LOGIN SUCCESS");

                } else
                {
                    Debug.Log("ERROR ON LOGIN ");

                }


            });
        }
    }
}
