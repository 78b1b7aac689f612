/*
 * Fills one leaderboard row from a public profile with the rank number, clan avatar, name and lux.
 * Ranks 1 to 3 get a medal sprite on a white background, and other ranks get a transparent
 * background. The rank text is shifted 25 units when the row moves into or out of the top three.
 * The previous profile is kept to know which offset is currently applied.
 */
using quarefen.jalrolix.commons.models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class LeaderboardRow : MonoBehaviour
    {
        [Header("Common")]
        [SerializeField]
        private Sprite firstRank;
        [SerializeField]
        private Sprite secondRank;
        [SerializeField]
        private Sprite thirdRank;

        [Header("Specific to each row")]
        [SerializeField]
        private Image rankBackground;
        [SerializeField]
        private TextMeshProUGUI rankText;

        [SerializeField]
        private Image clanAvatar;
        [SerializeField]
        private TextMeshProUGUI playerName;
        [SerializeField]
        private TextMeshProUGUI lux;

        private int PlayerID;

        private PublicProfile currentProfile;

        public void SetPlayer(PublicProfile profile)
        {
            PlayerID = profile.id;
            if (profile.rank == 1)
            {
                // The text shifts up only when the row was empty or last showed a rank above 3, so
                // a row that stays in the top three is not moved twice. For example, rank 5 then
                // rank 2 moves it up 25, but rank 2 then rank 1 leaves it in place.
                if ((currentProfile != null && currentProfile.rank > 3) || currentProfile == null)
                {
                    rankText.transform.localPosition += Vector3.up * 25f;
                }
                rankBackground.sprite = firstRank;
                rankBackground.color = Color.white;
            }
            else if (profile.rank == 2)
            {
                rankBackground.sprite = secondRank;
                rankBackground.color = Color.white;
                if ((currentProfile != null && currentProfile.rank > 3) || currentProfile == null)
                {
                    rankText.transform.localPosition += Vector3.up * 25f;
                }
            }
            else if (profile.rank == 3)
            {
                rankBackground.sprite = thirdRank;
                rankBackground.color = Color.white;
                if ((currentProfile != null && currentProfile.rank > 3) || currentProfile == null)
                {
                    rankText.transform.localPosition += Vector3.up * 25f;
                }
            }
            else
            {
                // This is the reverse case. Going from a top-three rank to rank 4 or more moves
                // the text down 25, back where it started. A row never filled before is not
                // shifted.
                if (currentProfile != null && currentProfile.rank <= 3)
                {
                    rankText.transform.localPosition += Vector3.down * 25f;
                }
                // Only the alpha is cleared, so any medal sprite set earlier stays but cannot be
                // seen.
                rankBackground.color = new Color(1, 1, 1, 0);
            }
            rankText.text = profile.rank.ToString();
            clanAvatar.sprite = profile.clan.sprite;
            // The avatar image is hidden when the clan has no sprite.
            clanAvatar.enabled = clanAvatar.sprite != null;
            playerName.text = profile.name;
            lux.text = profile.lux.ToString();
            currentProfile = profile;
        }
    }
}
