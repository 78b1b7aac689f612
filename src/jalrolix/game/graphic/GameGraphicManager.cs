/*
 * Makes the camera assigned in the Inspector available to other scripts through the read-only
 * GameCamera property.
 */
using UnityEngine;

namespace quarefen.jalrolix.game.graphic
{
    public class GameGraphicManager : MonoBehaviour
    {
        [SerializeField] Camera gameCamera;
        public Camera GameCamera
        {
            get
            {
                return gameCamera;
            }
        }
    }

}
