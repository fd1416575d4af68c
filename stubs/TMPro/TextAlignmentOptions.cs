// Stand-in for TMPro (TextAlignmentOptions).
namespace TMPro {
	public enum TextAlignmentOptions {
		TopLeft = 257,
		Center = 514, Right = 516,
		Midline = 4098, MidlineRight = 4100
	}
}
