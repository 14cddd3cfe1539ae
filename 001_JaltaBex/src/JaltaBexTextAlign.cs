/*
 * Text alignment codes 0 to 8: plain horizontal ones first, then the top and bottom rows.
 */
namespace JaltaBex
{
	public enum JaltaBexTextAlign{
		LEFT=0,
		CENTER=1,
		RIGHT=2,
		TOP_LEFT = 3,
		TOP_CENTER = 4,
		TOP_RIGHT = 5,
		BOTTOM_LEFT = 6,
		BOTTOM_CENTER = 7,
		BOTTOM_RIGHT = 8
	}
}
