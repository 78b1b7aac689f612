/*
 * Bonus challenge card. It runs the base SetDefi, then sets its back icon to the common blue delta
 * background and its halo to the bonus halo of the delta that deltas returns for target.
 */
using System;
using TMPro;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class DefiManagerBonus : DefiManager
    {
        [SerializeField]
        Deltas deltas;

        [SerializeField]
        Image backIcon;

        [SerializeField]
        Image bonusHalo;

        public void SetDefi(int id, string defi, int recompense, int target, Action<int> onDelete)
        {
            this.SetDefi(id, defi, recompense, onDelete);

            var delt = this.deltas[1, target, false];

            var commonBlue = this.deltas[Rarity.Common, DeltaColor.Blue];
            this.backIcon.sprite = commonBlue.background;
            this.bonusHalo.sprite = delt.Back.BonusHalo;
        }

    }
}
