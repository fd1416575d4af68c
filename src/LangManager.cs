/*
 * Holds the current language's font set and word table, loaded through AssetManager under a key
 * built from the saved language. LoadAsset requests the assets, and UpdateLang fetches them and
 * rebuilds the word dictionary, so UpdateLang must run before any lookup. Word lookups fall back
 * to the key itself, while the talk animation table is built only once.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// 言語管理
	/// </summary>
	public class LangManager {
		private static LangManager inst = new LangManager();

		private readonly string fontSetName = "FontSet_";
		public FontSetScriptableObject FontSet { get; private set; }

		/// <summary>
		/// Read each time, so after the saved language changes, LoadAsset and UpdateLang use the
		/// new key.
		/// </summary>
		private string Key => fontSetName + SaveManager.Inst.Global.lang.ToString();

		private Dictionary<string, string> wordDict;
		private Dictionary<string, string> animDict;
		private Regex convert = new Regex("{(.+?)}");

		/// <summary>
		/// 言語の辞書を更新する
		/// </summary>
		public void UpdateLang() {
			FontSet = AssetManager.Get<FontSetScriptableObject>(Key);
			wordDict = GetDict();
			if(animDict == null) {
				CreateAnimDict();
			}
		}

		public void LoadAsset() {
			// The previous set is unloaded under fontSetName plus its id, which matches its load
			// key only if id prints as that language did; TalkAnim is loaded only on the first
			// call.
			if(FontSet != null) {
				AssetManager.Unload(fontSetName + FontSet.id.ToString());
			} else {
				AssetManager.Load<WordScriptableObject>("TalkAnim");
			}

			AssetManager.Load<FontSetScriptableObject>(Key);
		}

		private Dictionary<string, string> GetDict() {
			Dictionary<string, string> dict = new Dictionary<string, string>(FontSet.words.wordPairs.Length);
			foreach (var pair in FontSet.words.wordPairs) {
				dict[pair.key] = pair.word;
			}
			return dict;
		}

		public bool IsExist(string key) {
			return wordDict.ContainsKey(key);
		}

		/// <summary>
		/// キーをもとに単語を取り出す
		/// 持ってなければキー名
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public string GetWord(string key) {
			if (!wordDict.ContainsKey(key)) {
				return key;
			}
			return wordDict[key];
		}

		/// <summary>
		/// 文字列の{キー}部分を単語に変換する
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public string ConvertText(string str) {
			// The lazy match takes the shortest brace pair, so "Press {OK} now" becomes "Press " +
			// GetWord("OK") + " now". Replace swaps every copy, so later matches of the same key
			// find nothing left to replace.
			foreach(Match m in convert.Matches(str)) {
				str = str.Replace(m.Value, GetWord(m.Groups[1].Value));
			}
			return str;
		}

		private void CreateAnimDict() {
			var obj = AssetManager.Get<WordScriptableObject>("TalkAnim");
            animDict = new Dictionary<string, string>(obj.wordPairs.Length);
			foreach (var pair in obj.wordPairs) {
				animDict[pair.key] = pair.word;
			}
		}

		public bool IsExistAnim(string key) {
			return animDict.ContainsKey(key);
		}

		public string GetAnimString(string key) {
			// Throws KeyNotFoundException for an unknown key; check IsExistAnim first.
			return animDict[key];
		}

		public Dictionary<string, string> GetWordDict() => wordDict;

		public static LangManager Inst => inst;
	}
}
