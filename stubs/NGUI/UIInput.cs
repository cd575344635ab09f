// Stand-in for NGUI's UIInput: an input field. It keeps the typed text (value) and shows it on
// its label; a change of the text runs onChange, Submit runs onSubmit, with UIInput.current
// set. Typing (Insert) and setting the value go through the validation, onValidate and the
// character limit, as in NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, AutoCorrect, Password }

	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }

	public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public enum OnReturnKey { Default, Submit, NewLine }

	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public OnReturnKey onReturnKey = OnReturnKey.Default;
	public KeyboardType keyboardType = KeyboardType.Default;
	public bool hideInput = false;
	public bool selectAllTextOnFocus = true;
	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public string savedAs;
	public Color activeTextColor = Color.white;
	public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
	public Color selectionColor = new Color(1f, 223f / 255f, 141f / 255f, 0.5f);
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnValidate onValidate;

	/// <summary>
	/// Whether Start turns the written "\n" of the starting text into line breaks (this copy's
	/// addition to NGUI; NGUI always does).
	/// </summary>
	public bool needStartReplace = true;

	/// <summary>Called with true when the field gets the focus and false when it loses it (this copy's addition).</summary>
	public System.Action<bool> SelectCallBack;

	[SerializeField] [HideInInspector] protected string mValue;

	[System.NonSerialized] protected string mDefaultText = "";
	[System.NonSerialized] protected Color mDefaultColor = Color.white;
	[System.NonSerialized] protected bool mDoInit = true;
	[System.NonSerialized] protected bool mStarted = false;
	[System.NonSerialized] protected bool mLoadSavedValue = true;

	public string defaultText
	{
		get
		{
			if (mDoInit) Init();
			return mDefaultText;
		}
		set
		{
			if (mDoInit) Init();
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public bool inputShouldBeHidden { get { return hideInput && label != null && !label.multiLine && inputType != InputType.Password; } }

	public string text { get { return value; } set { this.value = value; } }

	/// <summary>The text; setting a different one shows it and runs onChange.</summary>
	public string value
	{
		get
		{
			if (mDoInit) Init();
			return mValue ?? "";
		}
		set
		{
			if (mDoInit) Init();
			value = Validate(value);
			if (mValue != value)
			{
				mValue = value;
				mLoadSavedValue = false;
				if (!isSelected) SaveToPlayerPrefs(value);
				UpdateLabel();
				ExecuteOnChange();
			}
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value)
			{
				if (isSelected) UICamera.selectedObject = null;
			}
			else UICamera.selectedObject = gameObject;
		}
	}

	public int cursorPosition { get { return value.Length; } set { } }

	public int selectionStart { get { return value.Length; } set { } }

	public int selectionEnd { get { return value.Length; } set { } }

	/// <summary>The text as typing it would leave it: validated character by character, cut to the limit.</summary>
	public string Validate(string val)
	{
		if (string.IsNullOrEmpty(val)) return "";
		System.Text.StringBuilder sb = new System.Text.StringBuilder(val.Length);
		for (int i = 0; i < val.Length; ++i)
		{
			char c = val[i];
			if (onValidate != null) c = onValidate(sb.ToString(), sb.Length, c);
			else if (validation != Validation.None) c = Validate(sb.ToString(), sb.Length, c);
			if (c != 0) sb.Append(c);
		}
		if (characterLimit > 0 && sb.Length > characterLimit) return sb.ToString(0, characterLimit);
		return sb.ToString();
	}

	/// <summary>The character (0 to refuse it) that typing ch at pos of text adds, by the validation.</summary>
	protected char Validate(string text, int pos, char ch)
	{
		if (validation == Validation.None || !enabled) return ch;
		if (validation == Validation.Integer)
		{
			if (ch >= '0' && ch <= '9') return ch;
			if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
		}
		else if (validation == Validation.Float)
		{
			if (ch >= '0' && ch <= '9') return ch;
			if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
			if (ch == '.' && !text.Contains(".")) return ch;
		}
		else if (validation == Validation.Alphanumeric)
		{
			if (ch >= 'A' && ch <= 'Z') return ch;
			if (ch >= 'a' && ch <= 'z') return ch;
			if (ch >= '0' && ch <= '9') return ch;
		}
		else if (validation == Validation.Username)
		{
			if (ch >= 'A' && ch <= 'Z') return (char)(ch - 'A' + 'a');
			if (ch >= 'a' && ch <= 'z') return ch;
			if (ch >= '0' && ch <= '9') return ch;
		}
		else if (validation == Validation.Filename)
		{
			if (ch == ':' || ch == '/' || ch == '\\' || ch == '<' || ch == '>' || ch == '|' || ch == '^' || ch == '*' || ch == ';' || ch == '"' || ch == '`' || ch == '\t' || ch == '\n') return (char)0;
			return ch;
		}
		else if (validation == Validation.Name)
		{
			char lastChar = (text.Length > 0) ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';
			char nextChar = (text.Length > 0) ? text[Mathf.Clamp(pos + 1, 0, text.Length - 1)] : '\n';
			if (ch >= 'a' && ch <= 'z')
			{
				if (lastChar == ' ') return (char)(ch - 'a' + 'A');
				return ch;
			}
			else if (ch >= 'A' && ch <= 'Z')
			{
				if (lastChar != ' ' && lastChar != '\'') return (char)(ch - 'A' + 'a');
				return ch;
			}
			else if (ch == '\'')
			{
				if (lastChar != ' ' && lastChar != '\'' && nextChar != '\'' && !text.Contains("'")) return ch;
			}
			else if (ch == ' ')
			{
				if (lastChar != ' ' && lastChar != '\'' && nextChar != ' ' && nextChar != '\'') return ch;
			}
		}
		return (char)0;
	}

	/// <summary>Types the text at the end of the value: each character is validated, the limit applies.</summary>
	public virtual void Insert(string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		string val = value;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(val);
		for (int i = 0; i < text.Length; ++i)
		{
			if (characterLimit > 0 && sb.Length >= characterLimit) break;
			char c = text[i];
			if (c == '\b')
			{
				if (sb.Length > 0) sb.Length -= 1;
				continue;
			}
			if (c >= '\uE000' && c <= '\uF8FF') continue;
			if (onValidate != null) c = onValidate(sb.ToString(), sb.Length, c);
			else if (validation != Validation.None) c = Validate(sb.ToString(), sb.Length, c);
			if (c == 0) continue;
			sb.Append(c);
		}
		value = sb.ToString();
	}

	protected void Init()
	{
		if (mDoInit && label != null)
		{
			mDoInit = false;
			mDefaultText = label.text;
			mDefaultColor = label.color;
			if (mValue == null) mValue = "";
		}
		else if (mDoInit && label == null)
		{
			label = GetComponentInChildren<UILabel>();
			if (label != null) Init();
		}
	}

	protected virtual void Awake()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
	}

	protected virtual void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (mDoInit) Init();
		if (mLoadSavedValue && !string.IsNullOrEmpty(savedAs)) LoadValue();
		else if (needStartReplace && mValue != null) value = mValue.Replace("\\n", "\n");
		UpdateLabel();
	}

	public void LoadValue()
	{
		if (!string.IsNullOrEmpty(savedAs))
		{
			string val = mValue != null ? mValue.Replace("\\n", "\n") : "";
			mValue = "";
			value = PlayerPrefs.HasKey(savedAs) ? PlayerPrefs.GetString(savedAs) : val;
		}
	}

	public void SaveValue() { SaveToPlayerPrefs(mValue); }

	protected void SaveToPlayerPrefs(string val)
	{
		if (!string.IsNullOrEmpty(savedAs))
		{
			if (string.IsNullOrEmpty(val)) PlayerPrefs.DeleteKey(savedAs);
			else PlayerPrefs.SetString(savedAs, val);
		}
	}

	/// <summary>The focus message from UICamera: the field becomes (or stops being) the selection.</summary>
	protected virtual void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			if (label != null && mDoInit) Init();
			selection = this;
			UpdateLabel();
		}
		else if (selection == this)
		{
			selection = null;
			SaveToPlayerPrefs(mValue);
			UpdateLabel();
		}
		if (SelectCallBack != null) SelectCallBack(isSelected);
	}

	public void RemoveFocus() { isSelected = false; }

	/// <summary>Runs onSubmit with UIInput.current set to this field.</summary>
	public void Submit()
	{
		if (NGUITools.GetActive(this))
		{
			mValue = value;
			if (current == null)
			{
				current = this;
				try
				{
					EventDelegate.Execute(onSubmit);
				}
				finally
				{
					current = null;
				}
			}
			SaveToPlayerPrefs(mValue);
		}
	}

	protected void ExecuteOnChange()
	{
		if (current == null && EventDelegate.IsValid(onChange))
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}

	/// <summary>Shows the value on the label (the default text when empty and not selected, stars when a password).</summary>
	public void UpdateLabel()
	{
		if (label == null) return;
		if (mDoInit) Init();
		string fullText = mValue ?? "";
		bool isEmpty = string.IsNullOrEmpty(fullText);
		string processed;
		if (isEmpty) processed = isSelected ? "" : mDefaultText;
		else processed = inputType == InputType.Password ? new string('*', fullText.Length) : fullText;
		label.color = isSelected ? activeTextColor : mDefaultColor;
		bool encoding = label.supportEncoding;
		label.supportEncoding = false;
		label.text = processed;
		label.supportEncoding = encoding;
	}
}
