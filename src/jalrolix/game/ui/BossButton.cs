/*
 * Map button for one boss. A click raises OnBossButton with a new BossData holding the serialized
 * index and the active sprite. SetEnabled switches between the active and inactive sprite and sets
 * whether the button can be clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class BossButton : MonoBehaviour
    {
        [SerializeField] private Sprite bossActiveImage;
        [SerializeField] private Sprite bossInactiveImage;
        [SerializeField] private int bossIndex;

        private Button button;
        
        public Sprite BossImage => bossActiveImage;
        public int BossIndex => bossIndex;
        public event Action<BossData> OnBossButton;

        public void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                if(OnBossButton != null) OnBossButton(new BossData(){BossId = bossIndex, BossSprite = bossActiveImage});
            });
        }

        public void ResetButton()
        {
            // Drops every subscriber, so the next += in MapView.Show does not stack handlers left
            // from earlier calls.
            OnBossButton = null;
        }
        
        public void SetEnabled(bool enabled)
        {
            // Fetches the Button again so this works even if it is called before Awake.
            button = GetComponent<Button>();
            button.image.sprite = enabled ? bossActiveImage : bossInactiveImage;
            button.interactable = enabled;
        }
        
        
    }
}
