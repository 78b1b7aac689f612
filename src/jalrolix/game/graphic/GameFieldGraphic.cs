/*
 * Scene component that exposes a public Attack method for the game field.
 */
using UnityEngine;

namespace quarefen.jalrolix.game.graphic
{
    public class GameFieldGraphic : MonoBehaviour
    {
        public void Attack()
        {

        }
    }
}
