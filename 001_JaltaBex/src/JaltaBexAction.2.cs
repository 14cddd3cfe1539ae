namespace JaltaBex
{
    /// <summary>
    /// Kinds of node actions, from movement to grouping and colour.
    /// </summary>
    public enum JaltaBexActionType{
        MOVE_X,
        MOVE_Y,
        MOVE,
        SCALE_X,
        SCALE_Y,
        SCALE_TO,
        FADE_ALPHA,
        SEQUENCE,
		GROUP,
		RUN_BLOCK,
		CUSTOM_ACTION,
		REMOVE_FROM_PARENT,
		ROTATE,
		COLORIZE
    }

     /**
     * @event  传入参数修改Node参数
     * @time   事件的触发参数，单位为ms
     */
    public delegate void JaltaBexActionEventHandler(JaltaBexNode node, double time);
    public delegate int JaltaBexActionExecuteHandler(double time);
}
