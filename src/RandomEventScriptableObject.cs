/*
 * Asset holding the list of random events the loader reads.
 */
using UnityEngine;

namespace Alvimex
{
    public class RandomEventScriptableObject : ScriptableObject
    {
        public RandomEvent[] events;
    }
}
