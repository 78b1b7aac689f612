/*
 * Draws a delta's front: background art chosen by rarity and color, the color backdrop, monster
 * sprite and name, neon tints, corner rotation and three attack numbers, all read from the Deltas
 * catalog in Init. UpdateAttacks later rewrites the numbers and plays a DOTween punch-scale on
 * each one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using quarefen.jalrolix.commons.models;
using DG.Tweening;

namespace quarefen.jalrolix.commons.ui
{
    public class DeltaFrontUI : MonoBehaviour
    {
        /// <summary>
        /// The shader property id is computed once and reused for every SetColor on the name's font
        /// material.
        /// </summary>
        private static int GLOW_COLOR = Shader.PropertyToID("_GlowColor");

        [SerializeField]
        Image background;
        [SerializeField]
        Image colorBackground;
        [SerializeField]
        Image shadow;
        [SerializeField]
        Image monster;
        [SerializeField]
        Image corners;
        [SerializeField]
        TextMeshProUGUI yellowPower;
        [SerializeField]
        TextMeshProUGUI redPower;
        [SerializeField]
        TextMeshProUGUI bluePower;
        [SerializeField]
        List<Image> neons;
        [SerializeField]
        List<Image> neonHalos;
        [SerializeField]
        TextMeshProUGUI monsterName;


        /// <summary>
        /// The catalog must hold a ColorData entry for the front's color and a RarityData entry for
        /// its rarity and color pair, because fields are read directly off those lookups.
        /// </summary>
        public void Init(Deltas deltas, Delta delta)
        {
            background.sprite       = deltas[delta.Front.Rarity, delta.Front.Color].background;
            colorBackground.sprite  = deltas[delta.Front.Color].colorBackground;
            shadow.sprite           = deltas[delta.Front.Color].colorBackground;
            monster.sprite          = delta.Front.Sprite;
            
            foreach(Image neon in neons)
            {
                neon.color = deltas[delta.Front.Color].mainColor;
            }
            
            foreach (Image neonHalo in neonHalos)
            {
                neonHalo.color = deltas[delta.Front.Color].secondaryColor;
            }

            monsterName.text = delta.Front.Name;

            corners.transform.localRotation = GetColorInitialRotation(delta.Front.Color);

            SetAttackValue(bluePower, delta.Front.BlueAttack);
            SetAttackValue(redPower, delta.Front.RedAttack);
            SetAttackValue(yellowPower, delta.Front.YellowAttack);

            // fontMaterial returns an instance material for this text, so the glow tint does not
            // change other texts that share the font asset.
            monsterName.fontMaterial.SetColor(GLOW_COLOR, deltas[delta.Front.Color].mainColor);
        }

        void SetAttackValue(TMP_Text text, int value)
        {
            // Only 6 and 9 get a dot on a second line. For example, 9 prints as "9", a newline and
            // ".", while 7 prints as "7".
            if (value == 6 || value == 9)
            {
                text.text = value.ToString() + "\n."; 
            }
            else
            {
                text.text = value.ToString();
            }
        }

        Quaternion GetColorInitialRotation(DeltaColor color)
        {
            // Rotates the corners about the screen axis: Blue 0°, Yellow 120°, Red -120°. None and
            // any other value fall back to 0°, the same as Blue.
            switch (color)
            {
                case DeltaColor.Blue:
                    return Quaternion.AngleAxis(0.0f, Vector3.forward);
                case DeltaColor.Yellow:
                    return Quaternion.AngleAxis(120.0f, Vector3.forward);
                case DeltaColor.Red:
                    return Quaternion.AngleAxis(-120.0f, Vector3.forward);
                default:
                    return Quaternion.AngleAxis(0.0f, Vector3.forward);
            }
        }

        /// <summary>
        /// Writes plain numbers, without the 6/9 dot that SetAttackValue adds. With doPunchUp the
        /// punch is punchValue, otherwise 1/punchValue: 0.2 punches by 0.2 or by 5. The callback
        /// hangs only on the yellow tween; all three share the same duration.
        /// </summary>
        public void UpdateAttacks(int yellow, int red, int blue, bool doPunchUp, float bonusIconAnimDuration, float punchValue, System.Action callback)
        {
            yellowPower.text = yellow.ToString();
            redPower.text = red.ToString();
            bluePower.text = blue.ToString();

            if (doPunchUp)
            {
                // A vibrato of 1 with elasticity 1.0 makes a single swell and return over
                // bonusIconAnimDuration.
                bluePower.transform.DOPunchScale(Vector3.one * punchValue, bonusIconAnimDuration, 1, 1.0f);
                redPower.transform.DOPunchScale(Vector3.one * punchValue, bonusIconAnimDuration, 1, 1.0f);
                yellowPower.transform.DOPunchScale(Vector3.one * punchValue, bonusIconAnimDuration, 1, 1.0f).OnComplete(() => {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
            else
            {
                bluePower.transform.DOPunchScale(Vector3.one / punchValue, bonusIconAnimDuration, 1, 1.0f);
                redPower.transform.DOPunchScale(Vector3.one / punchValue, bonusIconAnimDuration, 1, 1.0f);
                yellowPower.transform.DOPunchScale(Vector3.one / punchValue, bonusIconAnimDuration, 1, 1.0f).OnComplete(() => {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }
    }
}
