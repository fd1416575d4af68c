// Stand-in for MyBox: the game only imports the namespace, so it only has to exist.
namespace MyBox
{
	internal static class MyBoxNamespace
	{
	}
}
