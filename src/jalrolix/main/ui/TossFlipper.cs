/*
 * Spins a coin image around its Y axis while enabled, showing the head sprite on the front half of
 * each turn and the tail sprite on the back half.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class TossFlipper : MonoBehaviour
    {
        [SerializeField]
        private Sprite tossHead, tossTail;

        private Image loaderImg;
       
        private void OnEnable()
        {
            loaderImg = GetComponent<Image>();
            StartCoroutine(FlipCoroutine());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator FlipCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.001f);
                // Each step turns 5 degrees, so 72 steps make a full turn.
                transform.Rotate(0, 5, 0);
                // Angles from 90 up to 270 face away from the viewer, so the tail sprite is shown
                // there.
                if (transform.eulerAngles.y >= 90 && transform.eulerAngles.y < 270)
                {
                    loaderImg.sprite = tossTail;
                }
                else
                {
                    loaderImg.sprite = tossHead;
                }
            }
        }
    }
}
