/*
 * Plain data holders: a boss's id, sprite and deck, and a battle's boss, player deck, tutorial
 * flag and three-state victory result.
 */
using quarefen.jalrolix.commons.models;
using UnityEngine;

namespace quarefen.jalrolix.game
{
    public class BossData
    {
        public int BossId;
        public Sprite BossSprite;

        public Deck deck;
    }

    public class BattleData 
    {
        public int bossId;
        public Sprite bossSprite;
        public Deck playerDeck;
        public bool? isVictory;
        public bool isTuto;
    }
}
