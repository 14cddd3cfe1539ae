/*
 * Target operating systems numbered 0 to 6, with Others as the catch-all.
 */
namespace JaltaBex
{
	public enum JaltaBexPlatform
	{
		Windows,
		macOS,
		Linux,
		WinPhone,
		iOS,
		Android,
		Others,
	}
}
