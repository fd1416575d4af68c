/*
 * An empty KdButton subclass used as the options menu's back-button prefab type.
 */
namespace Alvimex {
    public class OptionBackButton : KdButton
    {
    }
}
