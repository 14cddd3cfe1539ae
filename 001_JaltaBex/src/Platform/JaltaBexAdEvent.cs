/*
 * Handler type that receives a JaltaBexRewardVideoEvent, as registered with the rewarded-ad
 * listener.
 */
namespace JaltaBex.Platform
{
	public delegate void JaltaBexAdEventHandler (JaltaBexRewardVideoEvent e) ;
}
