/*
 * Calls ApplicationManager.Instance.OpenLogin on every click of the Button that RequireComponent
 * guarantees on this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.commons.ui
{
    [RequireComponent(typeof(Button))]
    public class LoginButton : MonoBehaviour
    {
        private void Awake()
        {
            this.GetComponent<Button>().onClick.AddListener(delegate() {
                ApplicationManager.Instance.OpenLogin();
            });
        }
    }
}
