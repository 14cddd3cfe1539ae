/*
 * Prompts for a rating every fifth counted play until the player accepts. getInstance lazily
 * creates a shared instance, whose constructor reads the stored flag. addPlayCount counts plays in
 * memory and shows the dialog. Choosing OK opens the game URL and saves the flag, so later counts
 * stop.
 */
using System;
namespace JaltaBex.Platform
{
	public class JaltaBexRateManager
	{
		private static JaltaBexRateManager instance = null;
		public int isRate = 0;
		public int playCount = 0;
		private string[] buttonArr = { "拒绝", "好的" };
		private string[] buttonArrEn = { "Reject", "OK" };
		private string key = "is_rate_us";
		public JaltaBexRateManager ()
		{
			isRate = JaltaBexGameData.current.getIntData (key);
		}
		public static JaltaBexRateManager getInstance ()
		{
			if (instance == null) {
				instance = new JaltaBexRateManager ();
			}
			return instance;
		}
		public void addPlayCount ()
		{
			// Nothing is counted once the game is rated or when there is no game URL. The count
			// starts at 0 for each instance and is not stored, so plays 5, 10 and 15 of a run show
			// the prompt.
			if (isRate == 1 || JaltaBexGameManager.current.getGameUrl () == null) {
				return;
			}
			playCount++;
			if (playCount % 5 == 0) {
				showRateAlert ();
			}
		}
		public bool isChinese ()
		{
			// Always false, so the English title and message are used.
			return false;
		}
		public void alertCallBack (JaltaBexEvent e)
		{
			// The dialog reports its choice in e.data as a JaltaBexDialogState.
			JaltaBexDialogState rEvt = (JaltaBexDialogState)e.data;
			string url = JaltaBexGameManager.current.getGameUrl ();
			Console.WriteLine (e.ToString () + ":" + rEvt);
			if (isChinese ()) {
				if (rEvt == JaltaBexDialogState.OK) {
					JaltaBexGameManager.current.showGameByURL (url);
					isRate = 1;
					JaltaBexGameData.current.setGameData (key, isRate,false);
				}
			} else {
				if (rEvt == JaltaBexDialogState.OK) {
					JaltaBexGameManager.current.showGameByURL (url);
					isRate = 1;
					JaltaBexGameData.current.setGameData (key, isRate,false);
				}
			}
		}
		public void showRateAlert ()
		{
			string title = "";
			string msg = "";
			if (isChinese ()) {
				title = "评分";
				msg = "请给我们评分吧！";
				JaltaBexDialogManager.current.showDialog (title, msg, this.alertCallBack);
			} else {
				title = "Rate";
				msg = "Please rate us";
				JaltaBexDialogManager.current.showDialog (title, msg, this.alertCallBack);
			}
		}
	}
}
