/*
 * One trophy slot. SetTrophy shows a trophy's sprites and enables the button, and UnSet makes both
 * images fully transparent and disables it. A click raises OnTrophySelected with the current
 * sprites and trophy.
 */
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class TrophyObject : MonoBehaviour
    {
        public event Action<Sprite, Sprite, Trophy> OnTrophySelected;

        [SerializeField]
        Button button;

        [SerializeField]
        Image trophyImage;

        [SerializeField]
        Image trophyBackground;

        Trophy localTrophy;

        private void Awake()
        {
            this.button.onClick.AddListener(() =>
            {
                OnTrophySelected?.Invoke(this.trophyImage.sprite, trophyBackground.sprite, this.localTrophy);
            });
        }

        public void SetTrophy(Trophy trophy, HubyTrophy hubyTrophy)
        {
            this.UnSet();
            localTrophy = trophy;
            this.trophyImage.sprite = hubyTrophy.sprite;
            this.trophyBackground.sprite = hubyTrophy.backgroundSprite;
            this.button.interactable = true;
            this.trophyImage.color = Color.white;
            this.trophyBackground.color = Color.white;
        }

        /// <summary>
        /// Only alpha and interactable change; the sprites and localTrophy keep their last values,
        /// and the disabled button stops the event from firing.
        /// </summary>
        public void UnSet()
        {
            this.button.interactable = false;
            this.trophyImage.color = new Color(1, 1, 1, 0);
            this.trophyBackground.color = new Color(1, 1, 1, 0);
        }
    }
}
