/*
 * Pairs a JaltaBexPlatform value with a mobile-device flag; the flag's default of true is always
 * replaced by the constructor argument.
 */
namespace JaltaBex
{
	public class JaltaBexPlatformInfo
	{
		public JaltaBexPlatform platform;
		public bool isMoblieDevice = true;
		public JaltaBexPlatformInfo (JaltaBexPlatform platform, bool isMobile)
		{
			this.platform = platform;
			this.isMoblieDevice = isMobile;
		}
	}
}
