/*
 * Singleton front end for showing promotional game images; every public call forwards to one
 * JaltaBexSpreadViewController created with the manager. requestShowSpreadGame lets the server
 * choose what to show, sendPlayGame reports a play, and downloadAndShow fetches a given image
 * directly. downloadAndShow skips the image when its id is recorded as already shown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
	public class JaltaBexSpreadManager
	{
		/// <summary>
		/// Created lazily on first getInstance, with no lock around the check.
		/// </summary>
		private static JaltaBexSpreadManager instance = null;
		private JaltaBexSpreadViewController viewController = null;

		public JaltaBexSpreadManager ()
		{
			viewController = new JaltaBexSpreadViewController ();
		}

		public static JaltaBexSpreadManager getInstance() {
			if (instance == null) {
				instance = new JaltaBexSpreadManager ();
			}
			return instance;
		}

		/**
	 	* @ signature r(a)=c
	 	* @method requestShowSpreadGame
	 	* @description[cn] 向服务器请求显示广告
	 	* @description[en] request spread game from server, and show it.
	 	* @example
	 	*	JaltaBexSpreadManager.getInstance().requestShowSpreadGame();
	 	* @return[Null]
		* @theme Spread
	 	**/
		public void requestShowSpreadGame() {
			viewController.requestShowSpreadGame ();
		}

		/**
		* @signature r(a)-c
		* @method sendPlayGame:Void
		* @description[cn]将广告游戏点击次数加1
		* @description[en]increase spread game play times.
		* @example
		*	JaltaBexSpreadManager.getInstance().sendPlayGame();
		* @return[Null]
		* @see requestShowSpreadGame
		* @theme Spread
		**/ 
		public void sendPlayGame() {
			viewController.sendAsynckRequest (JaltaBexSpreadViewController.PLAY_GAME);
		}

		/**
	 	* @signature r(a)=c
	 	* @method downloadAndShow
	 	* @description[cn] 下载广告图片并弹出
	 	* @description[en] download spread image, and show it.
	 	* @example
	 	*	JaltaBexSpreadManager.getInstance().downloadAndShow(url,navigateUrl,bundleId);
		* @param[url:String] url
	 	* @description[cn] 广告图片下载地址
	 	* @description[en] image spread image url
		* @param[navigateUrl:String] navigateUrl
		* @description[cn] 点击后跳转页面
		* @description[en] Jump page after click
		* @param[bundleId:String] bundleId
		* @description[cn] 广告id
		* @description[en] spread image id
	 	* @return[Void]
		* @see requestShowSpreadGame
		* @theme Spread
	 	**/
		public void downloadAndShow (string url, string navigateUrl = null, string bundleId = null) {
			// navigateUrl and bundleId override the controller's values only when they are
			// non-null. Without a bundleId, no shown check is made and the previous curShowId is
			// the one later reported and recorded.
			JaltaBexConsole.writeLine ("downloadAndShow:" + url);
			JaltaBexConsole.writeLine ("NavigatgeUrl:" + navigateUrl);
			if (navigateUrl != null) {
				viewController.navigateToUrl = navigateUrl;
			}

			if (bundleId != null) {
				viewController.curShowId = bundleId;
				// The id is stored before this check, so it stays current even when the image is
				// skipped.
				if (viewController.checkAdHasShow(bundleId)) {
					JaltaBexConsole.writeLine ("bundleId:" + bundleId + " has showed!");
					return;
				}
			}

			viewController.downloadImg (url);
		}
	}
}
