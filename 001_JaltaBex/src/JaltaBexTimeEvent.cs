/*
 * Delegate type for callbacks that take no arguments and return nothing.
 */
namespace JaltaBex
{
    public delegate void JaltaBexTimeEventHandler();
}
