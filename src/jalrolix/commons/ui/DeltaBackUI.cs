/*
 * Draws a delta's back. The shadow, halo and bonus images each take the matching sprite from
 * DeltaBack and are disabled when that sprite is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using quarefen.jalrolix.commons.models;

namespace quarefen.jalrolix.commons.ui
{
    public class DeltaBackUI : MonoBehaviour
    {
        [SerializeField]
        Image shadow;
        [SerializeField]
        Image halo;
        [SerializeField]
        Image bonus;

        public GameObject BonusGO => bonus.gameObject;

        /// <summary>
        /// The enabled flags use Unity's Object-to-bool conversion, so a null sprite switches its
        /// Image off.
        /// </summary>
        public void Init(Deltas deltas, DeltaBack back)
        {
            // Shadow
            shadow.enabled = back.BonusShadow;
            shadow.sprite = back.BonusShadow;
            // Halo
            halo.enabled = back.BonusHalo;
            halo.sprite = back.BonusHalo;
            // The halo is tinted with the catalog's main color for the back's color.
            // DeltaColor.None gets white, which keeps the sprite's own colors.
            if (back.Color != DeltaColor.None)
            {
                halo.color = deltas[back.Color].mainColor;
            }
            else
            {
                halo.color = Color.white;
            }
            // Bonus
            bonus.enabled = back.BonusInline;
            bonus.sprite = back.BonusInline;
        }
    }
}
