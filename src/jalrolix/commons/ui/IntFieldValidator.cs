/*
 * Accepts a typed character only if it is a digit and the resulting text stays within the
 * configured digit count and parses as an int inside the bounds. The validator appends the
 * character and moves the caret itself; returning '\0' rejects it.
 */
using TMPro;
using UnityEngine;

namespace quarefen.jalrolix.commons.ui
{
    [CreateAssetMenu(menuName = "Huby/Views/Int validator")]
    public class IntFieldValidator : TMP_InputValidator
    {
        [SerializeField] private int maxDigit;
        [SerializeField] private int maxInt;
        [SerializeField] private int minInt;

         
        public override char Validate(ref string text, ref int pos, char ch)
        {
            string textNew = text + ch;

            if (!char.IsDigit(ch))
            {
                Debug.Log("INT VALIDATOR :: NOT DIGIT");
                return '\0';
            }

            // Compares the length before the new digit, so with maxDigit 3 the text "123" refuses
            // a fourth digit.
            if (text.Length >= maxDigit)
            {
                Debug.Log("INT VALIDATOR :: MAX DIGIT COUNT");
                return '\0';
            }

            int newInt;
            if (!int.TryParse(textNew, out newInt))
            {
                Debug.Log("INT VALIDATOR :: NOT AN INT");
                return '\0';
            }

            // The minimum is skipped at caret position 0, so with minInt 10 a first "5" is
            // accepted and can still grow into "55".
            if(newInt > maxInt
                || (newInt < minInt && pos != 0))
            {
                Debug.Log("INT VALIDATOR :: NOT IN BOUNDS");
                return '\0';
            }

            text = textNew;
            pos += 1;
            return ch;

        }
    }
}
