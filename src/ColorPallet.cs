/*
 * Shared UI text colours: opaque white and the same white at 24% alpha for disabled text.
 */
using UnityEngine;

namespace Alvimex
{
public static class ColorPallet 
{
    public static readonly Color text = Color.white;
    public static readonly Color distableText = new (1,1,1,0.24f);
}
}
