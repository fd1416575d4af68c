/*
 * Declares a single read-write bool property, TriggerEvents, which each implementer must provide.
 */
namespace Alvimex
{
    public interface MMIStateMachine
    {
        bool TriggerEvents { get; set; }
    }
}
