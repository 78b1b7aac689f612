/*
 * Groups tutorial keys by tutorial: the game tutorial, the map tutorial and deck selection, each
 * led by its completion key. TutoView passes its key string to TextGetterService.GetText, so a
 * key's value, not its field name, is what gets looked up.
 */
using UnityEngine;

namespace quarefen.jalrolix.ui
{
    /// <summary>
    /// Text lookup keys for tutorial hints; the COMPLETED_ values are PlayerPrefs keys that mark a
    /// tutorial as done.
    /// </summary>
    public class GameTutoKeys
    {
        /// <summary>
        /// The game tutorial keys follow, from the welcome text through the bonus texts to
        /// TutoComplete.
        /// </summary>
        public static string COMPLETED_GAME_TUTO = "COMPLETED_GAME_TUTO";

        public static string CONNECTION_INVITATION = "ConnectionInvitation";
        public static string WELCOME_GAME = "WelcomeGame";
        public static string BATTLE_EXPLAINATION = "BattleExplaination";
        public static string WIN_CONDITION = "WinCondition";
        public static string DELTA_FRONT = "DeltaFrontZoom";
        public static string DELTA_COLOR = "DeltaColor";
        public static string DELTA_ATTACK = "DeltaAttack";
        public static string DELTA_BACK = "DeltaBack";
        public static string TOSS = "TossExplaination";
        public static string COLOR_DEFINITION = "ColorDefinition";
        public static string COLOR_RESOLUTION = "ColorResolution";
        public static string FIRST_ATTACK = "FirstAttack";
        public static string ATTACK_MANIP = "AttackManipulation";
        public static string IA_ATTACK = "IAAttack";
        public static string DRAW_RESOLUTION = "DrawResolution";
        public static string BONUS_RESOLUTION = "BonusResolution";
        public static string DOUBLE_BONUS = "DoubleBonus";
        public static string BLUE_BONUS = "BlueBonus";
        public static string RED_BONUS = "RedBonus";
        public static string YELLOW_BONUS = "YellowBonus";
        public static string PLUS1 = "Plus1";
        public static string PLUS2 = "Plus2";
        public static string PLUS4 = "Plus4";
        public static string TUTO_COMPLETE = "TutoComplete";


        /// <summary>
        /// Map tutorial: one completion key and one text key.
        /// </summary>
        public static string COMPLETED_MAP_TUTO = "COMPLETED_MAP_TUTO";
        public static string MAP_EXPLAINATION = "MapExplaination";

        /// <summary>
        /// Deck selection tutorial: one completion key and one text key.
        /// </summary>
        public static string COMPLETED_DECK_SELECTION_TUTO = "COMPLETED_DECK_SELECTION_TUTO";
        public static string DECK_GAME_SELECTION = "DeckGameSelection";
    }
}
