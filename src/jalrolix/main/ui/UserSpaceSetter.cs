/*
 * Fills the user header with the profile's name, level and French ordinal rank. It does nothing
 * when no service or profile is available.
 */
using quarefen.VSS;
using quarefen.jalrolix.services;
using TMPro;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class UserSpaceSetter : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI username;
        [SerializeField] private TextMeshProUGUI level;
        [SerializeField] private TextMeshProUGUI rank;

        public void Set()
        {
            ProfileService ps = null;
            if (Services.Instance != null)
            {
                ps = Services.Instance.GetService<ProfileService>();
            }

            if (ps != null && ps.Profile != null)
            {
                username.text = ps.Profile.user;
                // For example, level 7 shows "Niv. 7".
                level.text = "Niv. " + ps.Profile.level;

                // Negative ranks show "Non classé". Ranks above 2 get "ème", so 5 becomes
                // "5<sup>ème</sup>". Ranks 1 and 2 use the feminine form when the avatar is named
                // "femme": 1 gives "ère" or "er", and 2 gives "nde" or "nd". A rank of 0 matches
                // no branch and leaves the previous text in place.
                if (ps.Profile.rank < 0)
                {
                    rank.text = "Non classé";
                }
                else if (ps.Profile.rank > 2)
                {
                    rank.text = ps.Profile.rank.ToString() + "<sup>ème</sup>";
                }
                else if (ps.Profile.rank == 2)
                {
                    if (ps.Profile.avatar.name == "femme")
                    {
                        rank.text = ps.Profile.rank.ToString() + "<sup>nde</sup>";
                    }
                    else
                    {
                        rank.text = ps.Profile.rank.ToString() + "<sup>nd</sup>";
                    }
                }
                else if (ps.Profile.rank == 1)
                {
                    if (ps.Profile.avatar.name == "femme")
                    {
                        rank.text = ps.Profile.rank.ToString() + "<sup>ère</sup>";
                    }
                    else
                    {
                        rank.text = ps.Profile.rank.ToString() + "<sup>er</sup>";
                    }
                }
            }
        }
    }
}
