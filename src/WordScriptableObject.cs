/*
 * An asset holding an inspector-editable array of serializable key/word string pairs.
 */
using System;
using UnityEngine;

namespace Alvimex
{
    [Serializable]
    public class WordPair
    {
        public string key;
        public string word;

        public WordPair(string key, string word)
        {
            this.key = key;
            this.word = word;
        }
    }

    public class WordScriptableObject : ScriptableObject
    {
        public WordPair[] wordPairs;
    }
}
