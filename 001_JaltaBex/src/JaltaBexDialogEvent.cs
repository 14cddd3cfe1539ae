/*
 * Dialog results Cancel (0) and OK (1), plus the dialog event delegate.
 */
namespace JaltaBex
{
	public enum JaltaBexDialogState{
		Cancel=0,
		OK=1,
	}
}
namespace JaltaBex.Platform
{
	public delegate void JaltaBexDialogEventHandler (JaltaBexEvent e) ;
}
