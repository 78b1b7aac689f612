/*
 * Fades a bonus indicator image between an Inspector-set enabled color and the color it had at
 * Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class BonusStackUI : MonoBehaviour
    {
        [SerializeField] Color enabledColor = default;
        Color disabledColor;
        Image image;
        [Range(0, 1), SerializeField] float animationDuration = .3f;

        private void Awake()
        {
            image = GetComponent<Image>();
            // The starting color is captured here, so Disable always goes back to how the image
            // first looked.
            disabledColor = image.color;
        }
        public void Enable()
        {
            image.DOColor(enabledColor, animationDuration);
            // This duplicates the indicator as a child, keeping its world position. The copy
            // scales up four times while fading out and destroys itself when the fade finishes,
            // giving a burst effect.
            GameObject imgCopy = Instantiate(this.gameObject, transform, true);
            imgCopy.transform.DOScale(4, animationDuration);
            imgCopy.GetComponent<Image>().DOFade(0, animationDuration).OnComplete(() => {
                Destroy(imgCopy);
            });
        }
        public void Disable()
        {
            image.DOColor(disabledColor, animationDuration);
        }
    }
}
