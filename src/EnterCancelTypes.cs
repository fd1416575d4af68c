/*
 * Names two input layouts, XInput as 0 and Nintendo as 1, so a zeroed value reads as XInput.
 */
namespace Alvimex
{
    public enum EnterCancelTypes
    {
        XInput,
        Nintendo
    }
}
