/*
 * Clan challenge card. After the base SetDefi, target is cast to HubyClan and that clan's sprite
 * from clans becomes the icon.
 */
using System;
using TMPro;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class DefiManagerClan : DefiManager
    {
        [SerializeField]
        HubyClans clans;

        [SerializeField]
        Image clanIcon;

        public void SetDefi(int id, string defi, int recompense, int target, Action<int> onDelete)
        {
            this.SetDefi(id, defi, recompense, onDelete);
            this.clanIcon.sprite = this.clans[(HubyClan)target].sprite;
        }
    }
}
