// Stand-in for TextMesh Pro: text components keep their text and colour; the input field keeps
// its text, raises its events, and runs typed characters through its validator.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, Center = 514, Left = 513, Right = 516 }

    public abstract class TMP_Text : MaskableGraphic
    {
        string textValue = "";
        public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public int maxVisibleCharacters { get; set; } = 99999;
        Material fontMaterialValue;
        /// <summary>This text's own material, made on first use.</summary>
        public Material fontMaterial => fontMaterialValue ?? (fontMaterialValue = new Material());
        /// <summary>Approximated from the character count: half the font size per character.</summary>
        public float preferredWidth => text.Length * fontSize * 0.5f;
        /// <summary>
        /// In this stub the height is always one line, 1.2 times the font size, whatever the text,
        /// while TextMesh Pro measures the wrapped text.
        /// </summary>
        public float preferredHeight => fontSize * 1.2f;
        public void SetText(string value) { text = value; }
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        string textValue = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public Graphic placeholder { get; set; }
        public TMP_Text textComponent { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TMP_InputValidator inputValidator { get; set; }
        public bool isFocused { get; private set; }
        public bool readOnly { get; set; }

        public string text
        {
            get { return textValue; }
            set
            {
                string v = value ?? "";
                if (v == textValue) return;
                textValue = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Only the stored text changes here and the text component is left as it was, while
        /// TextMesh Pro's SetTextWithoutNotify also shows the new text, just without raising
        /// onValueChanged.
        /// </summary>
        public void SetTextWithoutNotify(string value) { textValue = value ?? ""; }

        /// <summary>Stand-in only: the user types these characters, each one through the validator, then ends the edit.</summary>
        public void Type(string characters)
        {
            ActivateInputField();
            foreach (char ch in characters)
            {
                if (characterLimit > 0 && textValue.Length >= characterLimit) break;
                if (inputValidator != null)
                {
                    string t = textValue;
                    int pos = t.Length;
                    if (inputValidator.Validate(ref t, ref pos, ch) == '\0') continue;
                    text = t;
                }
                else text = textValue + ch;
            }
            DeactivateInputField();
            onEndEdit.Invoke(textValue);
        }

        public void ActivateInputField() { isFocused = true; onSelect.Invoke(textValue); }
        public void DeactivateInputField() { isFocused = false; onDeselect.Invoke(textValue); }
        public override void Select() { base.Select(); ActivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) ActivateInputField(); }
    }
}
