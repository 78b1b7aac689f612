/*
 * Holds the string keys of the eight bonus texts as public static fields; they are neither const
 * nor readonly, so they can be reassigned at runtime.
 */
using UnityEngine;

namespace quarefen.jalrolix.decks.ui{
    public class CollectionTextKeys{
		public static string BONUS_ANY_COLOR = "BonusAnyColor";
		public static string BONUS_ATTACK_ANY = "BonusAttackAny";
		public static string BONUS_ATTACK_BY_ANY = "BonusAttackByAny";
		public static string BONUS_ATTACK_PLUS = "BonusAttackPlus";
		public static string BONUS_ATTACK_PLUS_COLOR = "BonusAttackPlusColor";
		public static string BONUS_BOMB = "BonusBomb";
		public static string BONUS_CHANGE_COLOR = "BonusChangeColor";
		public static string BONUS_REVIVE = "BonusRevive";
   }
}
