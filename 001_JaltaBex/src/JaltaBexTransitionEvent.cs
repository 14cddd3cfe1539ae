/*
 * Delegate type that maps a float ratio argument to a float result.
 */
namespace JaltaBex
{
    public delegate float JaltaBexTransitionHandler(float ratio);
}
