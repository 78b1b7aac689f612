/*
 * Coin-toss animation between two players. SetCoin fills each player's face with a clan crest,
 * avatar, banner and name. LaunchToss shows the object, spins it, pauses, slides it out, then
 * hides it and runs the callback. Update switches which crest is visible based on the current y
 * angle, so the face turned toward the viewer matches the spin.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class TossGraphic : MonoBehaviour
    {
        [Header("P1")]
        [SerializeField] Image p1Clan = default;
        [SerializeField] Image p1Avatar = default;
        [SerializeField] Image p1Banner = default;
        [SerializeField] TextMeshProUGUI p1Name = default;
        [Header("P2")]
        [SerializeField] Image p2Clan = default;
        [SerializeField] Image p2Avatar = default;
        [SerializeField] Image p2Banner = default;
        [SerializeField] TextMeshProUGUI p2Name = default;

        [Range(0,3), SerializeField] float tossDuration = 1;

        public void SetCoin(PlayerSettings p1, PlayerSettings p2)
        {
            // Without a clan, the avatar goes in the crest slot and the separate avatar and banner
            // images are hidden. The name text is not set in that branch.
            if(p1.clan != null)
            {
                p1Clan.sprite = p1.clan.blason;
                p1Avatar.sprite = p1.playerAvatar;
                p1Banner.sprite = p1.clan.underBlasonBanner;
                p1Name.text = p1.playerName;
            }
            else
            {
                p1Clan.sprite = p1.playerAvatar;
                p1Avatar.gameObject.SetActive(false);
                p1Banner.gameObject.SetActive(false);
            }
            if (p2.clan != null)
            {
                p2Clan.sprite = p2.clan.blason;
                p2Avatar.sprite = p2.playerAvatar;
                p2Banner.sprite = p2.clan.underBlasonBanner;
                p2Name.text = p2.playerName;
            }
            else
            {
                p2Clan.sprite = p2.playerAvatar;
                p2Avatar.gameObject.SetActive(false);
                p2Banner.gameObject.SetActive(false);
            }

        }
        public void LaunchToss(bool result, System.Action callback)
        {
            gameObject.SetActive(true);
            Sequence seq = DOTween.Sequence();
            // A true result spins 2160 degrees and ends where it started. A false result spins
            // 2340 degrees and ends half a turn round. After a pause of 0.8 of the duration, it
            // moves 100 units down (true) or up (false) over 0.2 of the duration.
            seq.Append(transform.DOBlendableRotateBy(Vector3.up * (360*6 + (result ? 0  :180)), tossDuration, RotateMode.WorldAxisAdd));
            seq.AppendInterval(tossDuration * .8f);
            seq.Append(transform.DOBlendableMoveBy(result ? Vector3.up * -100 : Vector3.up * 100, tossDuration * .2f));
            seq.OnComplete(() => { gameObject.SetActive(false); callback?.Invoke(); });
        }
        public void Update()
        {
            // With y in [90, 270), only the p2 crest shows, and otherwise only the p1 crest.
            // Starting from y 0, a false toss therefore ends on p2.
            if(transform.eulerAngles.y >= 90 && transform.eulerAngles.y < 270)
            {
                p1Clan.gameObject.SetActive(false);
                p2Clan.gameObject.SetActive(true);
            }
            else
            {
                p1Clan.gameObject.SetActive(true);
                p2Clan.gameObject.SetActive(false);
            }


        }
    }
}
