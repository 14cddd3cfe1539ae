/*
 * Builds and runs timed tweens on a JaltaBexNode. Factory methods create an action, set its type
 * and end value, and bind executeFunc to the matching exe method, while group and sequence wrap
 * child actions. The caller sets a target, calls start with the current time, then calls
 * updateAction with later times. Each exe method turns elapsed time into a ratio, eased when a
 * transition was given, writes the interpolated value to the target, and reports resume, finish or
 * remove. updateAction handles repeats by restarting a finished action, and sequence and group
 * drive their children through the same call and pass remove requests up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
	/// <summary>
	/// Tags which property an action drives; setStartValue reads it to pick what to capture, and
	/// start reads it to run children for SEQUENCE and GROUP.
	/// </summary>
	public enum JaltaBexActionType
	{
		NONE = 0,
		MOVE_X,
		MOVE_Y,
		SCALE_X,
		SCALE_Y,
		FADE_ALPHA,
		COLORIZE,
		RUN_BLOCK,
		CUSTOM_ACTION,
		SEQUENCE,
		GROUP,
		REMOVE_FROM_PARENT,
		ANIMATE,
		ROTATE,
		MOVE,
		SCALE_TO
	}

     /**
     * @event  传入参数修改Node参数
     * @time   事件的触发参数，单位为ms
     */
    public delegate void JaltaBexActionEventHandler(JaltaBexNode node, double time);
    /// <summary>
    /// One update step of an action; returns STATE_RESUME, STATE_FINISH or STATE_REMOVE for the
    /// given time.
    /// </summary>
    public delegate int JaltaBexActionExecuteHandler(double time);

	public class JaltaBexAction
	{
		/// <summary>
		/// Return codes shared by the exe methods and updateAction: keep running, finished this
		/// pass, or stop and ask the caller to drop the action.
		/// </summary>
		public const int STATE_RESUME = 0;
		public const int STATE_FINISH = 1;
		public const int STATE_REMOVE = 2;

		JaltaBexActionType type;
		double id = 0;
		/// <summary>
		/// Shared by every action; createAction increments it before assigning it, so the first
		/// action created gets id 1.
		/// </summary>
		static double totalId = 0;

		double startTime = 0;
		float startValue = 0;
		float endValue = 0;
		/// <summary>
		/// ratio is the eased progress used to interpolate and timeRatio the raw elapsed fraction
		/// used to decide the end, so easing output never decides when an action finishes.
		/// </summary>
		float ratio = 0;
		float timeRatio = 0;
		double duration = 0;
		Color targetColor;
		// for colorize: the target's colour and factor when the action starts.
		Color startColor;
		float startFactor = 0;

		// for rotateBy: the turn is added to the rotation the target has at each start.
		bool isRelative = false;
		float byValue = 0;

		/// <summary>
		/// A positive repeatCount is how many passes run before updateAction reports STATE_FINISH;
		/// zero or below restarts the action after every pass, so it never reports STATE_FINISH.
		/// </summary>
		int repeatCount = 1;
		int curRepeatCount = 0;

		public bool isRunning = false;
		bool _isDisposed = false;
		public bool isDisposed {
			get {
				return _isDisposed;
			}
		}

		// for group, sequence
		JaltaBexAction[] actions;
		/// <summary>
		/// Index of the sequence child being updated; only exeSequence reads it.
		/// </summary>
		int actionIndex = 0;

		// for event callback.
		JaltaBexActionEventHandler onActionEvent;

		// for run block callback.
		JaltaBexHandler onComplete;

		// animate target.
		JaltaBexNode target;

		// ease actions.
		JaltaBexTransitionHandler transitionHandle;

		/// <summary>
		/// Each factory binds this to one exe method of the same instance; dispose sets it to null.
		/// </summary>
		JaltaBexActionExecuteHandler executeFunc;

		public JaltaBexAction ()
		{
		}

		/// <summary>
		/// The clone shares the same child array and target as this action, so both drive the same
		/// child instances. Its update method is this one's, bound to the clone.
		/// </summary>
		public JaltaBexAction clone() {
			// Only configuration is copied; startTime, startValue and startColor are filled in
			// again when start is called on the clone.
			JaltaBexAction a  = JaltaBexAction.createAction(duration);
			a.type = this.type;
			// Rebinds the same exe method to the clone so it updates the clone's own fields; this
			// needs executeFunc to be non-null, so it cannot be done after dispose.
			a.executeFunc = (JaltaBexActionExecuteHandler)Delegate.CreateDelegate (typeof(JaltaBexActionExecuteHandler), a, this.executeFunc.Method);
			a.duration = this.duration;
			a.endValue = this.endValue;
			a.isRelative = this.isRelative;
			a.byValue = this.byValue;
			a.targetColor = this.targetColor;
			a.repeatCount = this.repeatCount;
			a.curRepeatCount = this.curRepeatCount;
			a.actions = this.actions;
			a.actionIndex = this.actionIndex;
			a.onActionEvent = this.onActionEvent;
			a.transitionHandle = this.transitionHandle;
			a.onComplete = this.onComplete;
			a.target = this.target;
			return a;
		}

		/// <summary>
		/// Snapshots the target when a pass starts, so each pass, including every repeat,
		/// interpolates from wherever the target is at that moment. The tween types need target
		/// set; SEQUENCE and GROUP match no branch and read nothing.
		/// </summary>
		void setStartValue() {
			if (type == JaltaBexActionType.MOVE_X) {
				startValue = target.x;
			} else if (type == JaltaBexActionType.MOVE_Y) {
				startValue = target.y;
			} else if (type == JaltaBexActionType.SCALE_X) {
				startValue = target.scaleX;
			} else if (type == JaltaBexActionType.SCALE_Y) {
				startValue = target.scaleY;
			} else if (type == JaltaBexActionType.FADE_ALPHA) {
				startValue = target.alpha;
			} else if (type == JaltaBexActionType.ROTATE) {
				startValue = target.rotation;
				// endValue is recomputed at each start, so turns add up: rotateBy(90) repeated
				// from rotation 0 goes 0 to 90, then 90 to 180.
				if (isRelative) {
					endValue = startValue + byValue;
				}
			} else if (type == JaltaBexActionType.COLORIZE) {
				startColor = target.color;
				startFactor = target.colorFactor;
			}
		}

		/// <summary>
		/// Clears repeat progress and the running flag down the whole child tree, so a restarted
		/// parent sees each child as fresh; startTime and captured values are left for start to
		/// set.
		/// </summary>
		void reset() {
			curRepeatCount = 0;
			actionIndex = 0;
			isRunning = false;

			if (actions != null) {
				foreach (JaltaBexAction a in actions) {
					a.reset();
				}
			}
		}

		/// <summary>
		/// A sequence needs at least one child, since actions[0] is started without a check; a
		/// group starts all its children at the same time value.
		/// </summary>
		public void start(double time) {
			startTime = time;
			setStartValue();
			isRunning = true;
			if (type == JaltaBexActionType.SEQUENCE) {
				actionIndex = 0;
				// Children count their repeats again on each pass of the sequence.
				foreach (JaltaBexAction a in actions) {
					a.reset();
				}
				actions[0].start(time);
			} else if (type == JaltaBexActionType.GROUP) {
				foreach (JaltaBexAction a in actions) {
					a.reset();
					a.start(time);
				}
			}
		}

		/// <summary>
		/// Composite actions pass the target down, so the move and scale groups drive both axis
		/// children on one node. Call this before start, because setStartValue reads the target.
		/// </summary>
		public void setTarget (JaltaBexNode target) {
			this.target = target;
			if (actions != null) {
				foreach (JaltaBexAction a in actions) {
					a.setTarget(target);
				}
			}
		}

		/// <summary>
		/// Example: duration 2, started at 10, curTime 11 gives timeRatio 0.5 and, with no
		/// transition, ratio 0.5. A duration of zero or less sets timeRatio to 1 at once and leaves
		/// ratio as it was, and the exe methods then snap to the end value.
		/// </summary>
		void caculateTimeRatio(double curTime) {
			if (duration > 0) {
				timeRatio = (float)((curTime - startTime) / duration);
				if (transitionHandle != null) {
					ratio = transitionHandle(timeRatio);
				} else {
					ratio = timeRatio;
				}

			} else {
				timeRatio = 1;
			}
		}

		/// <summary>
		/// Runs one step, then applies repeats: a finished pass below repeatCount restarts the
		/// action at the same time and reports STATE_RESUME. Example: repeat(a, 3) restarts after
		/// passes 1 and 2 and returns STATE_FINISH after pass 3. STATE_REMOVE skips repeat
		/// handling.
		/// </summary>
		public int updateAction (double time)
		{
			// A disposed action has no executeFunc, so this check has to come before the call.
			if (_isDisposed) return STATE_REMOVE;

			int state = executeFunc(time);
			if (state == STATE_REMOVE) {
				return state;
			}

			if (state == STATE_FINISH) {
				if (repeatCount > 0) {
					++curRepeatCount;
					if (curRepeatCount >= repeatCount) {
						return state;
					} else {
						this.start (time);
					}
				} else {
					this.start (time);
				}
			}
			return STATE_RESUME;
		}

		int exeMoveX(double time) {
			caculateTimeRatio(time);
			// Example: moveX(100, 2) started at time 10 with x at 0 sets x to 50 at time 11; at
			// time 12 or later x is set to exactly 100 so easing or rounding cannot leave it
			// short.
			target.x = startValue + (endValue - startValue) * ratio;
			if (timeRatio >= 1) {
				target.x = endValue;
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		int exeMoveY(double time) {
			caculateTimeRatio(time);
			target.y = startValue + (endValue - startValue) * ratio;
			if (timeRatio >= 1) {
				target.y = endValue;
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		/// <summary>
		/// Same interpolate-then-snap steps as exeMoveX, applied to alpha; the scale methods below
		/// do the same for each axis.
		/// </summary>
		int exeFadeAlpha(double time) {
			caculateTimeRatio(time);
			target.alpha = startValue + (endValue - startValue) * ratio;
			if (timeRatio >= 1) {
				target.alpha = endValue;
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		int exeScaleX(double time) {
			caculateTimeRatio(time);
			target.scaleX = startValue + (endValue - startValue) * ratio;
			if (timeRatio >= 1) {
				target.scaleX = endValue;
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		int exeScaleY(double time) {
			caculateTimeRatio(time);
			target.scaleY = startValue + (endValue - startValue) * ratio;
			if (timeRatio >= 1) {
				target.scaleY = endValue;
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		/// <summary>
		/// Waits out the interval and calls onComplete once, on the first update at or past it;
		/// with interval 0 it fires on the first update.
		/// </summary>
		int exeRunBlock(double time) {
			caculateTimeRatio(time);
			if (timeRatio >= 1) {
				if (onComplete != null) {
					// The callback may dispose this action or a parent, which is why exeSequence
					// and exeGroup check _isDisposed after a child returns.
					onComplete();
				}
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		/// <summary>
		/// Calls onActionEvent on every update while elapsed time is below duration; the update
		/// that reaches the end only finishes, with no last call.
		/// </summary>
		int exeCustomAction(double time) {
			caculateTimeRatio(time);
			if (timeRatio < 1) {
				if (onActionEvent != null) {
					onActionEvent(target, time);
				}
			} else {
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		/// <summary>
		/// Updates only the current child; when it finishes, the next child starts at the same time
		/// value, so no time is lost between steps.
		/// </summary>
		int exeSequence(double time) {
			JaltaBexAction a = actions [actionIndex];
			int state = a.updateAction(time);

			if (state == STATE_FINISH) {
				// A child callback may have disposed this sequence, which nulls actions; returning
				// here avoids indexing the cleared array.
				if (_isDisposed) {
					return STATE_REMOVE;
				}
				++actionIndex;
				if (actionIndex >= actions.Length) {
					isRunning = false;
					return STATE_FINISH;
				}

				actions [actionIndex].start(time);
			} else if (state == STATE_REMOVE) {
				isRunning = false;
				return state;
			}

			return STATE_RESUME;
		}

		/// <summary>
		/// A child counts as stopped only if it was already not running when the loop reaches it,
		/// so the group finishes one update after its last child. Example: two 1-second moves
		/// started at 0 both finish at time 1 and the group returns STATE_RESUME; the next update
		/// counts both and returns STATE_FINISH. An empty group finishes on its first update.
		/// </summary>
		int exeGroup (double time) {
			int stopCount = 0;
			int totalCount = actions.Length;
			foreach (JaltaBexAction a in actions) {
				if (a.isRunning) {
					int state = a.updateAction(time);
					// A remove request from any child ends the group at once, and the remaining
					// children are not updated. So does a child, such as a runBlock callback, that
					// disposed this group and nulled its children.
					if (state == STATE_REMOVE || _isDisposed) {
						return STATE_REMOVE;
					}
				} else {
					++stopCount;
				}
			}

			if (stopCount >= totalCount) {
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		int exeRotate(double time) {
			caculateTimeRatio(time);
			target.rotation = startValue + (endValue - startValue) * ratio;
			if (timeRatio >= 1) {
				target.rotation = endValue;
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		int exeColorize(double time) {
			caculateTimeRatio(time);
			// Color.Lerp blends each channel between the colour captured at start and the target
			// colour; the factor moves linearly from its captured value to endValue.
			target.color = Color.Lerp(startColor, targetColor, ratio);
			target.colorFactor = startFactor + (endValue - startFactor) * ratio;
			if (timeRatio >= 1) {
				target.color = targetColor;
				target.colorFactor = endValue;
				isRunning = false;
				return STATE_FINISH;
			}
			return STATE_RESUME;
		}

		/// <summary>
		/// Ends at once with STATE_REMOVE, which updateAction and any enclosing sequence or group
		/// pass up without repeat handling.
		/// </summary>
		int exeRemoveFromParent(double time) {
			isRunning = false;
			return STATE_REMOVE;
		}

		/// <summary>
		/// Does not run executeFunc; it reports STATE_REMOVE only for REMOVE_FROM_PARENT actions
		/// and STATE_RESUME for every other type.
		/// </summary>
		public int updateAction2 (GameTime time) {
			double t = time.TotalGameTime.TotalSeconds;
			if (type == JaltaBexActionType.REMOVE_FROM_PARENT) {
				return STATE_REMOVE;
			}
			return STATE_RESUME;
		}

		/// <summary>
		/// After this, updateAction returns STATE_REMOVE on every call. Children are disposed and
		/// the child array is cleared, which also reaches any clone that shares it.
		/// </summary>
		public void dispose() {
			_isDisposed = true;
			executeFunc = null;
			onComplete = null;
			if (actions != null) {
				foreach (JaltaBexAction a in actions) {
					if (a != null) {
						a.dispose();
					}
				}
				Array.Clear(actions, 0, actions.Length);
				actions = null;
			}
			if (target != null) {
				target = null;
			}
			if (onActionEvent != null) {
				Delegate[] arr = onActionEvent.GetInvocationList();
				foreach (Delegate a in arr) {
					onActionEvent -= a as JaltaBexActionEventHandler;
				}
				Array.Clear(arr, 0 , arr.Length);
				onActionEvent = null;
			}
			if (transitionHandle != null) {
				Delegate[] arr = transitionHandle.GetInvocationList();
				foreach (Delegate a in arr) {
					transitionHandle -= a as JaltaBexTransitionHandler;
				}
				Array.Clear(arr, 0 , arr.Length);
				transitionHandle = null;
			}
		}

		~JaltaBexAction() {

		}

		/// <summary>
		/// Every factory goes through here: it assigns the next id, sets the duration and, when a
		/// transition name is given, attaches the handler from JaltaBexTransitions.getTransition.
		/// </summary>
		static JaltaBexAction createAction (double time, string transition = null)
		{
			totalId++;
			JaltaBexAction a = new JaltaBexAction();
			a.id = totalId;
			a.duration = time;

			if (transition != null) {
				a.transitionHandle += JaltaBexTransitions.getTransition(transition);
			}

			return a;
		}

		/// <summary>
		/// Both set the count on the passed action and return that same instance, not a copy.
		/// </summary>
		public static JaltaBexAction repeat (JaltaBexAction act, int repeatCount) {
			act.repeatCount = repeatCount;
			return act;
		}

		public static JaltaBexAction repeatForever (JaltaBexAction act) {
			act.repeatCount = -1;
			return act;
		}

		/**
		 * It will call the callback after interval seconds.
		 *
		 * @param eventCallback
		 * @param interval
		 *
		 */
		public static JaltaBexAction runBlock(JaltaBexHandler eventCallback, double interval = 0) {
			JaltaBexAction a = createAction (interval);
			a.type = JaltaBexActionType.RUN_BLOCK;
			if (eventCallback != null) {
				a.onComplete += eventCallback;
			}

			a.executeFunc = a.exeRunBlock;

			return a;
		}

		/**
		 * Each time you call updateAction, the callback function will be called once.
		 *
		 * @param eventCallback
		 * @param duration
		 *
		 */
		public static JaltaBexAction customAction(double duration, JaltaBexActionEventHandler eventCallback = null) {
			JaltaBexAction a = createAction (duration);
			a.type = JaltaBexActionType.CUSTOM_ACTION;
			if (eventCallback != null) {
				a.onActionEvent += eventCallback;
			}

			a.executeFunc = a.exeCustomAction;

			return a;
		}

		/**
		 * Execute actions one by one
		 *
		 * @param actions
		 *
		 */
		public static JaltaBexAction sequence(params JaltaBexAction[] actions) {
			// A sequence or group has duration 0; its progress comes only from its children.
			JaltaBexAction a = createAction (0);
			a.type = JaltaBexActionType.SEQUENCE;
			a.repeatCount = 1;
			a.actions = actions;

			a.executeFunc = a.exeSequence;

			return a;
		}

		/**
		 * Execute actions at the same time.
		 *
		 * @param actions
		 *
		 */
		public static JaltaBexAction group(params JaltaBexAction[] actions) {
			JaltaBexAction a = createAction (0);
			a.type = JaltaBexActionType.GROUP;
			a.actions = actions;

			a.executeFunc = a.exeGroup;

			return a;
		}

		public static JaltaBexAction moveX( float x, double time, string transition = null) {
			JaltaBexAction a = createAction (time, transition);
			a.type = JaltaBexActionType.MOVE_X;
			a.endValue = x;

			a.executeFunc = a.exeMoveX;

			return a;
		}

		public static JaltaBexAction moveY( float y, double time, string transition = null) {
			JaltaBexAction a = createAction (time, transition);
			a.type = JaltaBexActionType.MOVE_Y;
			a.endValue = y;

			a.executeFunc = a.exeMoveY;

			return a;
		}

		/// <summary>
		/// Builds a group of two axis moves with the same duration and transition; setTarget later
		/// passes the node to both.
		/// </summary>
		public static JaltaBexAction move( Vector2 pos, double time, string transition = null) {
			JaltaBexAction ax = JaltaBexAction.moveX(pos.X, time, transition);
			JaltaBexAction ay = JaltaBexAction.moveY(pos.Y, time, transition);
			return group (ax, ay);
		}

		public static JaltaBexAction scaleX(float x, double time, string transition = null) {
			JaltaBexAction a = createAction (time, transition);
			a.type = JaltaBexActionType.SCALE_X;
			a.endValue = x;

			a.executeFunc = a.exeScaleX;

			return a;
		}

		public static JaltaBexAction scaleY( float y, double time, string transition = null) {
			JaltaBexAction a = createAction (time, transition);
			a.type = JaltaBexActionType.SCALE_Y;
			a.endValue = y;

			a.executeFunc = a.exeScaleY;

			return a;
		}

		/// <summary>
		/// Sets both axes to the same value v through a group of two children.
		/// </summary>
		public static JaltaBexAction scale( float v, double time, string transition = null) {
			JaltaBexAction ax = JaltaBexAction.scaleX(v, time, transition);
			JaltaBexAction ay = JaltaBexAction.scaleY(v, time, transition);
			return group (ax, ay);
		}

		public static JaltaBexAction fadeAlpha(float v, double time, string transition = null) {
			JaltaBexAction a = createAction (time, transition);
			a.type = JaltaBexActionType.FADE_ALPHA;
			a.endValue = v;

			a.executeFunc = a.exeFadeAlpha;

			return a;
		}

		public static JaltaBexAction removeFromParent() {
			JaltaBexAction a = createAction (0);
			a.type = JaltaBexActionType.REMOVE_FROM_PARENT;

			a.executeFunc = a.exeRemoveFromParent;

			return a;
		}

		public static JaltaBexAction rotate (float v, double time, string transition = null) {
			JaltaBexAction a = createAction (time, transition);
			a.type = JaltaBexActionType.ROTATE;
			a.endValue = v;

			a.executeFunc = a.exeRotate;

			return a;
		}

		public static JaltaBexAction rotateBy (float v, double time, string transition = null) {
			JaltaBexAction a = rotate (v, time, transition);
			a.isRelative = true;
			a.byValue = v;
			return a;
		}

		public static JaltaBexAction colorize(Color color, float colorFactor, double time, string transition = null) {
			JaltaBexAction a = createAction (time, transition);
			a.type = JaltaBexActionType.COLORIZE;
			a.targetColor = color;
			a.endValue = colorFactor;

			a.executeFunc = a.exeColorize;

			return a;
		}

		public static JaltaBexAction animate (Texture2D[] arr, double interval) {
			JaltaBexAction a = createAction (interval);
			a.type = JaltaBexActionType.COLORIZE;

			a.executeFunc = a.exeRotate;

			return a;
		}
	}
}
