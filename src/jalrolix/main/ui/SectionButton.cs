/*
 * Animates one bottom-menu button between open and closed states: the width of its LayoutElement,
 * the icon's position and scale, and the label's scale. The selected flag makes a repeated
 * OnSelection or OnUnselect do nothing. Each change first kills the tweens still running on the
 * button, icon and label, so an open and a close animation never run on the same values at once.
 * The label starts at scale zero in Start and is only visible while selected.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class SectionButton : MonoBehaviour
    {
        #region INSPECTOR EXPOSED
        [SerializeField]
        [Range(0,1)]
        private float animDuration = 0.3f;

        [SerializeField]
        private TextMeshProUGUI text;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Transform iconUpPos;

        [SerializeField]
        private Transform iconDownPos;

        [SerializeField]
        [Range(50,200)]
        private float sectionOpenSize = 100;

        [SerializeField]
        [Range(25,100)]
        private float sectionCloseSize = 50;
        #endregion

        private LayoutElement layoutElement;
        private bool selected;


        /// <summary>
        /// layoutElement is set in Start, so OnSelection called before Start (for example from
        /// MenuSectionView.Awake) would find it still unset.
        /// </summary>
        private void Start()
        {
            layoutElement = GetComponent<LayoutElement>();
            text.transform.localScale = Vector3.zero;
        }

        public void OnSelection()
        {
            if(selected == true)
            {
                return;
            }
            selected = true;
            // Killing tweens on the button, icon and label before starting new ones lets a fast
            // reselection reverse mid-animation from the current values.
            this.DOKill();
            icon.transform.DOKill();
            text.transform.DOKill();

            // The width tween targets this button, so this.DOKill above stops it.
            DOTween.To(() => layoutElement.preferredWidth, v => layoutElement.preferredWidth = v, sectionOpenSize, animDuration).SetTarget(this);
            icon.rectTransform.DOAnchorPos(iconUpPos.localPosition, animDuration);

            // Selected icons grow to 1.2 and the label to full size; OnUnselect brings them back
            // to 1 and 0.
            icon.transform.DOScale(1.2f, animDuration);
            text.transform.DOScale(1f, animDuration);
        }

        public void OnUnselect()
        {
            if (selected == false)
            {
                return;
            }
            selected = false;
            this.DOKill();
            icon.transform.DOKill();
            text.transform.DOKill();

            DOTween.To(() => layoutElement.preferredWidth, v => layoutElement.preferredWidth = v, sectionCloseSize, animDuration).SetTarget(this);
            icon.rectTransform.DOAnchorPos(iconDownPos.localPosition, animDuration);

            icon.transform.DOScale(1f, animDuration);
            text.transform.DOScale(0f, animDuration);
        }
    }
}
