/*
 * Animates a card's glow Image with DOTween tweens. StartGlow and StopGlow fade it to full or 0.2
 * alpha and set the glowing flag. ChangeColor and ColorIndication tint it from the colors lookup
 * and punch its scale. When ChangeColor's punch ends, it reads the glowing flag to decide whether
 * to dim again.
 */
namespace quarefen.jalrolix.game.ui {
    using DG.Tweening;
    using quarefen.jalrolix.commons;
    using quarefen.jalrolix.commons.models;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class CardGlow : MonoBehaviour {

        [Header("Data")]
        [SerializeField]
        HubyColors colors;
        [SerializeField]
        Image glowImage;
        [Header("Anims")]
        [SerializeField]
        float glowDuration = 1F;
        [SerializeField]
        [Range(0F, 1F)]
        float glowOffAlpha = 0.6f;
        Sequence glowSequence;
        bool glowing = true;

        public void Start() {
            // Every card starts dimmed and marked as not glowing.
            StopGlow();
        }

        public void StartGlow() {
            glowing = true;
            glowImage.DOFade(1f, 0.2f).OnComplete(() => {
            });
        }

        public void StopGlow() {
            glowing = false;
            glowImage.DOFade(0.2f, 0.2f);
        }

        public void ChangeColor(DeltaColor color) {
            glowImage.DOFade(1f, 0.2f);
            glowImage.DOColor(colors[color], 0.5f);
            // After the 1 s punch the image dims back to 0.2 alpha only if the card is not
            // glowing, so a color change briefly flashes a dimmed card.
            glowImage.transform.DOPunchScale(Vector3.one * 0.05f, 1f, 1, 1f).OnComplete(() => {
                if(!glowing) {
                    glowImage.DOFade(0.2f, 0.2f);
                }
            });
        }

        public void ColorIndication(DeltaColor deltaColor, Action callback)
        {
            glowImage.DOColor(colors[deltaColor], 0.5f);
            glowImage.DOFade(1f, 0.5f);
            // The callback waits for the 3 s punch, which outlasts the 0.5 s tint and fade, so
            // callers resume after the whole indication.
            glowImage.transform.DOPunchScale(Vector3.one * 0.05f, 3f, 1, 1f).OnComplete(() => {
                if(callback != null) {
                    callback();
                }
            });
        }
    }

}
