/*
 * Woky challenge card. After the base SetDefi, the icon shows the front sprite of the delta that
 * deltas returns for target, with the other two indexer arguments fixed at 0 and false.
 */
using System;
using TMPro;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class DefiManagerWoky : DefiManager
    {
        [SerializeField]
        Deltas deltas;

        [SerializeField]
        Image wokyIcon;

        public void SetDefi(int id, string defi, int recompense, int target, Action<int> onDelete)
        {
            this.SetDefi(id, defi, recompense, onDelete);

            var delt = this.deltas[target, 0, false];
            this.wokyIcon.sprite = delt.Front.Sprite; 
        }
    }
}
