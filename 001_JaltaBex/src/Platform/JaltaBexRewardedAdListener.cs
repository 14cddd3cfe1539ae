/*
 * Java-bound listener that turns rewarded-video callbacks into JaltaBexRewardVideoState events.
 * Reward, load, close and load failure are sent to the registered handlers, while opened, started
 * and left-application are only logged.
 */
using System;
using Android.Gms.Ads;
using Android.Runtime;
using Java.Lang;
using JaltaBex;
using Android.Gms.Ads.Reward;
namespace JaltaBex.Platform
{
    /// <summary>
    /// Forwards rewarded-video callbacks to one game handler as JaltaBexRewardVideoState values.
    /// </summary>
    public class JaltaBexRewardedAdListener:Java.Lang.Object, IRewardedVideoAdListener
    {
		private JaltaBexAdEventHandler evtHandler;
        public void OnRewarded(IRewardItem reward)
        {
			dispatchEvent(JaltaBexRewardVideoState.Rewarded);
			JaltaBexConsole.writeLine("OnRewarded:" + reward.Type + " total:" + reward.Amount);
        }
		private void dispatchEvent(JaltaBexRewardVideoState state)
		{
			// With no handler registered the callback is only logged; otherwise every handler in
			// the multicast delegate receives the same event object.
			if(evtHandler != null){
				// The event comes from the shared event manager and is cast to
				// JaltaBexRewardVideoEvent for the handler.
				JaltaBexEvent evt = JaltaBexEventManager.getEvent("reward_video_state");
				evt.setData(state);
				evtHandler(evt as JaltaBexRewardVideoEvent);
			}
		}
		public void addEventListener(JaltaBexAdEventHandler evt){
			if(evt != null){
				// Removing before adding keeps one copy, so registering the same handler twice
				// still calls it once per event; null is ignored.
				evtHandler -= evt;
				evtHandler += evt;
			}
		}
		public void removeAllEventListeners(){
			// Clears all handlers at once, so later callbacks reach no handler.
			evtHandler = null;
		}
        public void OnRewardedVideoAdClosed()
        {
			dispatchEvent(JaltaBexRewardVideoState.Closed);
			JaltaBexConsole.writeLine("OnRewardedVideoAdClosed");
        }

        public void OnRewardedVideoAdFailedToLoad(int errorCode)
        {
			dispatchEvent(JaltaBexRewardVideoState.Failed);
			// The error code is only logged; the handler sees just Failed.
			JaltaBexConsole.writeLine("OnRewardedVideoAdFailedToLoad:" + errorCode);
        }

        public void OnRewardedVideoAdLeftApplication()
        {
			JaltaBexConsole.writeLine("OnRewardedVideoAdLeftApplication");
        }

        public void OnRewardedVideoAdLoaded()
        {
			dispatchEvent(JaltaBexRewardVideoState.Received);
			JaltaBexConsole.writeLine("OnRewardedVideoAdLoaded");
        }

        public void OnRewardedVideoAdOpened()
        {
			JaltaBexConsole.writeLine("OnRewardedVideoAdOpened");
        }

        public void OnRewardedVideoStarted()
        {
			JaltaBexConsole.writeLine("OnRewardedVideoStarted");
        }
    }
}
