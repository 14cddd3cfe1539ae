/*
 * Holds one event instance per type string in a static registry. init registers one instance for
 * each type constant declared in the event classes. registerEvent throws on a duplicate type, so
 * calling init a second time throws at the first entry. getEvent throws for an unknown type
 * instead of returning null.
 */
using System;
using System.Collections.Generic;

namespace JaltaBex{
	public class JaltaBexEventManager
	{
		/// <summary>
		/// Static and shared, so each caller of getEvent for a type receives the same object and
		/// sees the data last written to it.
		/// </summary>
		public static Dictionary<string,JaltaBexEvent> evtDict = new Dictionary<string,JaltaBexEvent>();

		public static void init()
		{
			registerEvent(new JaltaBexGameEvent(JaltaBexGameEvent.GameInit));
			registerEvent(new JaltaBexGameEvent(JaltaBexGameEvent.GamePause));
			registerEvent(new JaltaBexGameEvent(JaltaBexGameEvent.GameResume));
			registerEvent(new JaltaBexGameEvent(JaltaBexGameEvent.GameExit));

			registerEvent(new JaltaBexTouchEvent(JaltaBexTouchEvent.TouchBegan));
			registerEvent(new JaltaBexTouchEvent(JaltaBexTouchEvent.TouchEnded));
			registerEvent(new JaltaBexTouchEvent(JaltaBexTouchEvent.TouchCancel));
			registerEvent(new JaltaBexTouchEvent(JaltaBexTouchEvent.TouchMove));

			registerEvent(new JaltaBexMovieClipEvent(JaltaBexMovieClipEvent.AnimationComplete));

			registerEvent(new JaltaBexScrollLayerEvent(JaltaBexScrollLayerEvent.TouchItem));

			registerEvent(new JaltaBexSliderBarEvent(JaltaBexSliderBarEvent.SliderProgressChange));

			registerEvent(new JaltaBexCheckBoxEvent(JaltaBexCheckBoxEvent.CheckBoxSelect));

			registerEvent(new JaltaBexJoyPadEvent(JaltaBexJoyPadEvent.JoyPadStateChange));

			registerEvent(new JaltaBexTabGroupEvent(JaltaBexTabGroupEvent.TabIndexChange));

			registerEvent(new JaltaBexKeyBoardEvent(JaltaBexKeyBoardEvent.KeyDown));
			registerEvent(new JaltaBexKeyBoardEvent(JaltaBexKeyBoardEvent.KeyUp));

			registerEvent(new JaltaBexRewardVideoEvent(JaltaBexRewardVideoEvent.RewardVideoState));

			registerEvent(new JaltaBexDialogEvent(JaltaBexDialogEvent.DialogState));

			registerEvent(new JaltaBexStepScrollLayerEvent(JaltaBexStepScrollLayerEvent.StepIndexChange));
		}

		public static void registerEvent(JaltaBexEvent evt)
		{
			var type = evt.type;
			// The first registration of a type wins; a repeat raises instead of replacing it.
			if(evtDict.ContainsKey(type))
			{
				throw new Exception("Event:["+type+"] Already exsits!");
			}
			evtDict[type] = evt;
		}

		public static JaltaBexEvent getEvent(string type)
		{
			// Lookup of an unregistered type, including any type before init has run, throws.
			if(evtDict.ContainsKey(type))
			{
				return evtDict[type];
			}else{
				throw new Exception("Event:["+type+"] not found!");
			}
		}
	}
}
