/*
 * Base challenge card. SetDefi writes the text, keeps the id and callback, and hooks the card's
 * button. A press reports the id and then removes the card unless the profile is a demo one, while
 * subclasses add type-specific icons.
 */
using quarefen.jalrolix.services;
using quarefen.VSS;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class DefiManager : MonoBehaviour
    {
        public Action<int> OnChangeDefiAsked;

        [SerializeField]
        TextMeshProUGUI text;

        private int defiId;

        public void SetDefi(int id, string defi, int recompense, Action<int> onDelete)
        {
            defiId = id;
            OnChangeDefiAsked = onDelete;
            // A reward of -1 means none, and the text is shown alone. Otherwise a reward line is
            // appended: a reward of 50 adds a second line reading Gagne 50 followed by sprite 0.
            if(recompense == -1)
            {
                this.text.text = defi;
            }
            else
            {
                this.text.text = defi + " <line-height=120%>\n Gagne " + recompense + " <sprite=0>";
            }

            var button = GetComponentInChildren<Button>();
            button.onClick.AddListener(() => {
                if(OnChangeDefiAsked != null)
                {
                    OnChangeDefiAsked(defiId);
                }
                
                var ps = Services.Instance.GetService<ProfileService>();
                if(!ps.Profile.isDemoProfile)
                {
                    Destroy(gameObject);
                }

            });

        }
    }
}
