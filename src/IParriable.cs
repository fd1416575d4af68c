/*
 * Declares one parry callback that takes a Vector3 direction, which is why UnityEngine is
 * imported.
 */
using UnityEngine;

namespace Alvimex
{
    public interface IParriable
    {
        void OnParry(Vector3 dir);
    }
}
