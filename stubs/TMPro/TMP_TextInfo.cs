// Stand-in for TMPro (TMP_TextInfo, TMP_CharacterInfo): counts filled by ForceMeshUpdate from the text.
namespace TMPro {
	public struct TMP_CharacterInfo {
		public char character;
		public int index;
		public int lineNumber;
		public bool isVisible;
	}

	public class TMP_TextInfo {
		public TMP_Text textComponent;
		public int characterCount;
		public int spaceCount;
		public int wordCount;
		public int lineCount;
		public int pageCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];

		public TMP_TextInfo() { }

		public TMP_TextInfo(TMP_Text textComponent) {
			this.textComponent = textComponent;
		}

		public void Clear() {
			characterCount = 0;
			spaceCount = 0;
			wordCount = 0;
			lineCount = 0;
			pageCount = 0;
		}
	}
}
