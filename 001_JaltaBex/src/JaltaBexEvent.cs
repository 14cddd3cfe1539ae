/*
 * Defines the event objects that carry a type string, an untyped payload and a dispatcher target.
 * Each subclass declares its type-name constants and overrides setData to copy the payload into a
 * typed field. The data setter calls setData, and so does the constructor through it, so the typed
 * field stays in step whenever the payload is assigned. A null payload leaves the typed field at
 * its previous or default value. A payload of the wrong boxed type makes the cast throw
 * InvalidCastException.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex
{
	public class JaltaBexEvent
	{

		/// <summary>
		/// These are aliases of the touch constants, so both names compare equal.
		/// </summary>
		public const string EVENT_TOUCH_BEGAN = JaltaBexTouchEvent.TouchBegan;
		public const string EVENT_TOUCH_ENDED = JaltaBexTouchEvent.TouchEnded;
		public const string EVENT_TOUCH_CANCEL = JaltaBexTouchEvent.TouchCancel;

		private string _type = "";

		protected object _data;

		private JaltaBexEventDispatcher _target;

		public JaltaBexEvent (string type,object data = null)
		{
			this._type = type;
			// Assigning through the property runs the subclass's setData, which fills typed fields
			// such as pos from the constructor's argument.
			this.data = data;
		}

		public void setEventDispatcher(JaltaBexEventDispatcher target){
			this._target = target;
		}

		public JaltaBexEventDispatcher target{
			get{
				return _target;
			}
		}
		public string type
		{
			get{
				return _type;
			}
		}

		public object data
		{
			get{return _data;}
			set{ setData(value); }
		}

		/// <summary>
		/// The base keeps only the raw payload.
		/// </summary>
		public virtual void setData(object data)
		{
			this._data = data;
		}

	}

	public class JaltaBexGameEvent : JaltaBexEvent
	{
		public const string GameInit = "game_init";
		public const string GamePause = "game_pause";
		public const string GameResume = "game_resume";
		public const string GameExit = "game_exit";

		public JaltaBexGameEvent (string type, object data = null) : base (type, data)
		{
		}

		public override void setData (object data)
		{
			this._data = data;
		}
	}

	public class JaltaBexTouchEvent : JaltaBexEvent
	{
		public const string Touch = "touch";
		public const string TouchBegan = "touch_began";
		public const string TouchEnded = "touch_ended";
		public const string TouchCancel = "touch_cancel";
		public const string TouchMove = "touch_move";

		public Vector2 pos;

		public JaltaBexTouchEvent (string type, object data = null) : base (type, data)
		{
		}

		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				// Unboxing needs a boxed Vector2; null keeps the previous pos.
				this.pos = (Vector2)data;
			}
		}
	}

	public class JaltaBexMovieClipEvent : JaltaBexEvent
	{
		public const string AnimationComplete = "animation_complete";
		public JaltaBexMovieClipEvent (string type, object data = null) : base (type, data)
		{
		}
		public override void setData (object data)
		{
			this._data = data;
		}
	}

	public class JaltaBexScrollLayerEvent : JaltaBexEvent
	{
		public const string TouchItem = "touch_item";
		public string touchState;
		public JaltaBexScrollLayerEvent(string type, object data = null) : base(type,data)
		{
		}
		public override void setData (object data)
		{
			this._data = data;
			// Because of as, a non-string payload gives null instead of throwing.
			this.touchState = data as string;
		}
	}

	public class JaltaBexSliderBarEvent : JaltaBexEvent
	{
		public const string SliderProgressChange = "slider_progress_change";
		public float progress;
		public JaltaBexSliderBarEvent(string type, object data = null) : base(type,data)
		{
		}
		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				// The unboxing needs an exact boxed float; a boxed double or int throws.
				this.progress = (float)data;
			}
		}
	}

	public class JaltaBexCheckBoxEvent : JaltaBexEvent
	{
		public const string CheckBoxSelect = "check_box_select";
		public bool select;
		public JaltaBexCheckBoxEvent(string type, object data = null) : base(type,data)
		{
		}
		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				// JaltaBexCheckBox sends the new select state as a boxed bool.
				this.select = (bool)data;
			}
		}
	}

	public class JaltaBexJoyPadEvent : JaltaBexEvent
	{
		public const string JoyPadStateChange = "joypad_state_change";
		public JaltaBex.Control.JaltaBexJoyPadState state;
		public JaltaBexJoyPadEvent(string type, object data = null) : base(type,data)
		{
		}
		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				this.state = (JaltaBex.Control.JaltaBexJoyPadState)data;
			}
		}
	}

	public class JaltaBexTabGroupEvent : JaltaBexEvent
	{
		public const string TabIndexChange = "tab_index_change";
		public int index;
		public JaltaBexTabGroupEvent(string type, object data = null) : base(type,data)
		{

		}
		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				// The index must arrive as a boxed int.
				this.index = (int)data;
			}
		}
	}

	public class JaltaBexKeyBoardEvent : JaltaBexEvent
	{
		public const string KeyDown = "key_down";
		public const string KeyUp = "key_up";
		public Microsoft.Xna.Framework.Input.Keys key;
		public JaltaBexKeyBoardEvent(string type, object data = null) : base(type,data)
		{

		}

		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				this.key = (Microsoft.Xna.Framework.Input.Keys)data;
			}
		}
	}

	public class JaltaBexRewardVideoEvent : JaltaBexEvent
	{
		public const string RewardVideoState = "reward_video_state";
		public JaltaBexRewardVideoState state;
		public JaltaBexRewardVideoEvent(string type, object data = null) : base(type,data)
		{
		}
		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				this.state = (JaltaBexRewardVideoState)data;
			}
		}
	}

    public class JaltaBexDialogEvent : JaltaBexEvent
    {
        public const string DialogState = "dialog_state";
        public JaltaBexDialogState state;
        public JaltaBexDialogEvent(string type, object data = null) : base(type, data)
        {
        }
        public override void setData(object data)
        {
            this._data = data;
            if (data != null)
            {
                this.state = (JaltaBexDialogState)data;
            }
        }
    }

	public class JaltaBexStepScrollLayerEvent : JaltaBexEvent
	{
		public const string StepIndexChange = "step_index_change";

		public int index;

		public JaltaBexStepScrollLayerEvent (string type, object data = null) : base (type, data)
		{

		}

		public override void setData (object data)
		{
			this._data = data;
			if (data != null) {
				this.index = (int)data;
			}
		}
	}

    /// <summary>
    /// Listeners receive the event object and read its typed fields or data.
    /// </summary>
    public delegate void JaltaBexEventHandler (JaltaBexEvent evt) ;
    public delegate void JaltaBexHandler();
}
