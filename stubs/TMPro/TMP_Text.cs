// Stand-in for TMPro (TMP_Text, TextMeshProUGUI): keeps the text and its settings; sizes are plain estimates (0.6 × font size per character, one font size per line).
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
	public abstract class TMP_Text : MaskableGraphic {
		private static readonly Regex s_TagPattern = new Regex("<[^<>]*>");

		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected Material m_sharedMaterial;
		[SerializeField] protected float m_fontSize = 36;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
		[SerializeField] protected bool m_isRichText = true;
		[SerializeField] protected bool m_enableWordWrapping = true;
		[SerializeField] protected int m_maxVisibleCharacters = 99999;

		[NonSerialized] private Material m_fontMaterialInstance;
		[NonSerialized] protected TMP_TextInfo m_textInfo;
		[NonSerialized] private bool m_havePropertiesChanged = true;

		public virtual string text {
			get { return m_text; }
			set {
				if (m_text == value) {
					return;
				}
				m_text = value ?? string.Empty;
				MarkChanged();
			}
		}

		public TMP_FontAsset font {
			get { return m_fontAsset; }
			set { m_fontAsset = value; MarkChanged(); }
		}

		public virtual Material fontSharedMaterial {
			get {
				if (m_sharedMaterial != null) {
					return m_sharedMaterial;
				}
				return m_fontAsset != null ? m_fontAsset.material : null;
			}
			set { m_sharedMaterial = value; m_fontMaterialInstance = null; SetMaterialDirty(); }
		}

		public override Material material {
			get { return fontSharedMaterial != null ? fontSharedMaterial : base.material; }
			set { fontSharedMaterial = value; }
		}

		public float alpha {
			get { return color.a; }
			set {
				var c = color;
				c.a = value;
				color = c;
			}
		}

		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; MarkChanged(); } }
		public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; MarkChanged(); } }
		public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; MarkChanged(); } }

		public TMP_TextInfo textInfo {
			get {
				if (m_textInfo == null) {
					m_textInfo = new TMP_TextInfo(this);
					BuildTextInfo();
				}
				return m_textInfo;
			}
		}

		public virtual float preferredWidth {
			get { return EstimateWidth(ParsedText(m_text)); }
		}

		public virtual float preferredHeight {
			// Wrap width 0 means only explicit line breaks count here, while TMP wraps to the rect
			// width when word wrapping is on.
			get { return EstimateHeight(ParsedText(m_text), 0); }
		}

		private void MarkChanged() {
			m_havePropertiesChanged = true;
			SetVerticesDirty();
		}

		// ---- text setting ----

		public void SetText(string sourceText, float arg0) {
			text = FormatText(sourceText, arg0);
		}

		public void SetText(string sourceText, float arg0, float arg1) {
			text = FormatText(sourceText, arg0, arg1);
		}

		public void SetText(string sourceText, float arg0, float arg1, float arg2) {
			text = FormatText(sourceText, arg0, arg1, arg2);
		}

		// TMP's numeric placeholders: {i} gives the value without decimals, {i:N} or {i.00} gives N decimals.
		private static string FormatText(string source, params float[] args) {
			if (source == null) {
				return string.Empty;
			}
			var sb = new StringBuilder(source.Length + 8);
			int i = 0;
			while (i < source.Length) {
				char c = source[i];
				if (c == '{') {
					int close = source.IndexOf('}', i + 1);
					if (close > i + 1) {
						string spec = source.Substring(i + 1, close - i - 1);
						if (TryFormatArg(spec, args, out string formatted)) {
							sb.Append(formatted);
							i = close + 1;
							continue;
						}
					}
				}
				sb.Append(c);
				i++;
			}
			return sb.ToString();
		}

		private static bool TryFormatArg(string spec, float[] args, out string formatted) {
			formatted = null;
			int p = 0;
			while (p < spec.Length && char.IsDigit(spec[p])) {
				p++;
			}
			if (p == 0) {
				return false;
			}
			int index = int.Parse(spec.Substring(0, p), CultureInfo.InvariantCulture);
			if (index >= args.Length) {
				return false;
			}
			int decimals = 0;
			string rest = spec.Substring(p);
			if (rest.StartsWith(":")) {
				if (!int.TryParse(rest.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out decimals)) {
					return false;
				}
			} else if (rest.StartsWith(".")) {
				decimals = rest.Length - 1;
			} else if (rest.Length > 0) {
				return false;
			}
			double value = Math.Round((double)args[index], decimals, MidpointRounding.AwayFromZero);
			formatted = value.ToString("F" + decimals, CultureInfo.InvariantCulture);
			return true;
		}

		// ---- sizes and text info ----

		private string ParsedText(string source) {
			if (string.IsNullOrEmpty(source)) {
				return string.Empty;
			}
			string s = source.Replace("<br>", "\n");
			// Removes anything between angle brackets when rich text is on, whereas TMP strips
			// only the tags it recognises and shows others as text.
			return m_isRichText ? s_TagPattern.Replace(s, string.Empty) : s;
		}

		private float EstimateWidth(string parsed) {
			if (parsed.Length == 0) {
				return 0;
			}
			int longest = 0;
			foreach (var line in parsed.Split('\n')) {
				longest = Math.Max(longest, line.Length);
			}
			return longest * m_fontSize * 0.6f;
		}

		private int CountLines(string parsed, float wrapWidth) {
			if (parsed.Length == 0) {
				return 0;
			}
			int lines = 0;
			foreach (var line in parsed.Split('\n')) {
				float width = line.Length * m_fontSize * 0.6f;
				if (m_enableWordWrapping && wrapWidth > 0 && width > wrapWidth) {
					lines += (int)Math.Ceiling(width / wrapWidth);
				} else {
					lines++;
				}
			}
			return lines;
		}

		private float EstimateHeight(string parsed, float wrapWidth) {
			return CountLines(parsed, wrapWidth) * m_fontSize;
		}

		private float RectWidth() {
			var rt = rectTransform;
			return rt != null ? rt.rect.width : 0;
		}

		public Vector2 GetPreferredValues(string text) {
			return GetPreferredValues(text, 0, 0);
		}

		public Vector2 GetPreferredValues(string text, float width, float height) {
			string parsed = ParsedText(text);
			float w = EstimateWidth(parsed);
			if (width > 0) {
				w = Math.Min(w, width);
			}
			return new Vector2(w, EstimateHeight(parsed, width));
		}

		/// <summary>
		/// Ignores both flags and builds no mesh; it only refills textInfo from the text, where TMP
		/// also regenerates the mesh.
		/// </summary>
		public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) {
			if (m_textInfo == null) {
				m_textInfo = new TMP_TextInfo(this);
			}
			BuildTextInfo();
			m_havePropertiesChanged = false;
		}

		private void BuildTextInfo() {
			string parsed = ParsedText(m_text);
			var info = m_textInfo;
			info.Clear();
			info.characterInfo = new TMP_CharacterInfo[parsed.Length];
			int line = 0;
			int visible = 0;
			bool inWord = false;
			for (int i = 0; i < parsed.Length; i++) {
				char c = parsed[i];
				bool isVisible = !char.IsWhiteSpace(c) && visible < m_maxVisibleCharacters;
				// lineNumber rises only at '\n' here, so wrapped lines share a number, unlike TMP,
				// where each wrapped line gets its own; lineCount below does count wraps.
				info.characterInfo[i] = new TMP_CharacterInfo { character = c, index = i, lineNumber = line, isVisible = isVisible };
				if (!char.IsWhiteSpace(c)) {
					visible++;
					if (!inWord) {
						info.wordCount++;
						inWord = true;
					}
				} else {
					inWord = false;
					if (c == ' ') {
						info.spaceCount++;
					}
				}
				if (c == '\n') {
					line++;
				}
			}
			info.characterCount = parsed.Length;
			info.lineCount = CountLines(parsed, RectWidth());
			info.pageCount = info.lineCount > 0 ? 1 : 0;
		}
	}

	public class TextMeshProUGUI : TMP_Text {
		protected override void Awake() {
			base.Awake();
		}

		protected override void OnEnable() {
			base.OnEnable();
		}

		protected override void OnDisable() {
			base.OnDisable();
		}
	}
}
