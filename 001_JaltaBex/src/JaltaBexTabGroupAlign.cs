/*
 * Tab group alignment values: Left 0, Center 1, Right 2.
 */
namespace JaltaBex
{
	public enum JaltaBexTabGroupAlign{
		Left=0,
		Center=1,
		Right=2
	}
}
