/*
 * Shows the player's own leaderboard row between the rows of the players just before and just
 * after. Prepare hides all three rows. UpdateAround always shows the player's row and shows each
 * neighbour's row only when that neighbour's name is not null.
 */
using quarefen.jalrolix.commons.models;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class HandleAround : MonoBehaviour
    {
        [SerializeField]
        private LeaderboardRow previous = null;
        [SerializeField]
        private LeaderboardRow me = null;
        [SerializeField]
        private LeaderboardRow next = null;
        public void Prepare()
        {
            previous.gameObject.SetActive(false);
            me.gameObject.SetActive(false);
            next.gameObject.SetActive(false);
        }

        public void UpdateAround(AroundPlayer around)
        {
            if (around.previous.name != null)
            {
                previous.gameObject.SetActive(true);
                previous.SetPlayer(around.previous);
            }
            else
            {
                previous.gameObject.SetActive(false);
            }
            // The player's own row is shown whatever the neighbours are.
            me.gameObject.SetActive(true);
            me.SetPlayer(around.me);
            if (around.next.name != null)
            {
                next.gameObject.SetActive(true);
                next.SetPlayer(around.next);
            }
            else
            {
                next.gameObject.SetActive(false);
            }
        }
    }
}
