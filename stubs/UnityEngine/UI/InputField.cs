// Stand-in for UnityEngine.UI.InputField: an editable text. Setting text applies the content type and
// character limit, shows it in textComponent and invokes onValueChanged; there is no keyboard.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard = 0,
            Autocorrected = 1,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Name = 5,
            EmailAddress = 6,
            Password = 7,
            Pin = 8,
            Custom = 9,
        }

        public enum InputType
        {
            Standard = 0,
            AutoCorrect = 1,
            Password = 2,
        }

        public enum CharacterValidation
        {
            None = 0,
            Integer = 1,
            Decimal = 2,
            Alphanumeric = 3,
            Name = 4,
            EmailAddress = 5,
        }

        public enum LineType
        {
            SingleLine = 0,
            MultiLineSubmit = 1,
            MultiLineNewline = 2,
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private char m_AsteriskChar = '*';
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] protected string m_Text = "";

        private bool m_Focused;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public char asteriskChar { get { return m_AsteriskChar; } set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public bool isFocused => m_Focused;
        public bool multiLine => m_LineType != LineType.SingleLine;
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public InputType inputType { get { return m_InputType; } set { m_InputType = value; } }
        public CharacterValidation characterValidation { get { return m_CharacterValidation; } set { m_CharacterValidation = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnChangeEvent onValueChange { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnValidateInput onValidateInput { get; set; }
        /// <summary>
        /// Plain stored values here. Unlike Unity, setting caretPosition does not move the
        /// selection positions, and none of them is clamped to the text length.
        /// </summary>
        public int caretPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public bool shouldHideMobileInput { get; set; }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); text = m_Text; }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                // Differs from Unity, which also forces SingleLine for these types, uses
                // AutoCorrect for Autocorrected and resets inputType to Standard for the validated
                // ones. Here, switching Pin to IntegerNumber keeps Password, so the text still
                // shows as asterisks.
                switch (value)
                {
                    case ContentType.IntegerNumber: m_CharacterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: m_CharacterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: m_CharacterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: m_CharacterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: m_CharacterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Pin: m_CharacterValidation = CharacterValidation.Integer; m_InputType = InputType.Password; break;
                    case ContentType.Password: m_InputType = InputType.Password; m_CharacterValidation = CharacterValidation.None; break;
                    case ContentType.Custom: break;
                    default: m_CharacterValidation = CharacterValidation.None; m_InputType = InputType.Standard; break;
                }
                UpdateLabel();
            }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (!multiLine) value = value.Replace("\n", "").Replace("\t", "");
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                char v = Validate(sb.ToString(), sb.Length, c);
                if (v != 0) sb.Append(v);
                // Stops once the output reaches the limit. Unity validates only the first
                // characterLimit input characters, so a limit of 3 with Integer turns a1b2c3 into
                // 123 here but into 1 there.
                if (m_CharacterLimit > 0 && sb.Length >= m_CharacterLimit) break;
            }
            string result = sb.ToString();
            if (m_Text == result) return;
            m_Text = result;
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        // Keeps or drops one typed character by the validation rule (a simplified form of Unity's rules).
        protected char Validate(string current, int pos, char ch)
        {
            if (onValidateInput != null) return onValidateInput(current, pos, ch);
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Integer:
                    // char.IsDigit, here and for Decimal, also accepts non-ASCII digits such as
                    // Arabic-Indic ones, where Unity allows only 0 to 9.
                    if (char.IsDigit(ch)) return ch;
                    if (ch == '-' && pos == 0 && current.IndexOf('-') < 0) return ch;
                    return '\0';
                case CharacterValidation.Decimal:
                    if (char.IsDigit(ch)) return ch;
                    if (ch == '-' && pos == 0 && current.IndexOf('-') < 0) return ch;
                    if ((ch == '.' || ch == ',') && current.IndexOf('.') < 0 && current.IndexOf(',') < 0) return ch;
                    return '\0';
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) && ch < 128 ? ch : '\0';
                case CharacterValidation.Name:
                    if (char.IsLetter(ch))
                    {
                        bool startOfWord = pos == 0 || current[pos - 1] == ' ';
                        return startOfWord ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    }
                    if (ch == '\'' && current.IndexOf('\'') < 0 && pos > 0 && current[pos - 1] != ' ') return ch;
                    if (ch == ' ' && pos > 0 && current[pos - 1] != ' ' && current[pos - 1] != '\'') return ch;
                    return '\0';
                case CharacterValidation.EmailAddress:
                    if (char.IsLetterOrDigit(ch) && ch < 128) return ch;
                    if (ch == '@' && current.IndexOf('@') < 0) return ch;
                    if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0) return ch;
                    if (ch == '.' && pos > 0 && current[pos - 1] != '.') return ch;
                    return '\0';
                default:
                    return ch;
            }
        }

        // Shows the text (masked for passwords) in textComponent, and the placeholder only when empty.
        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (!IsInteractable()) return;
            m_Focused = true;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public void ForceLabelUpdate() => UpdateLabel();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        /// <summary>
        /// Here a Submit while focused ends editing and invokes onEndEdit. Unity's OnSubmit checks
        /// IsActive first and only activates a field that is not focused.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (m_Focused) DeactivateInputField();
            else ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }
    }
}
