/*
 * UI layer that talks to the promotion server and shows the result as a full-screen overlay.
 * requestShowSpreadGame posts the app's bundle id, and showResponse reads the image URL, id and
 * target URL from the JSON reply. downloadImg then fetches the image. showImage builds a dimmed
 * backdrop, the picture and a close button, reports the show, records the id so it is not shown
 * again, and adds itself to the game's UI. A tap opens the target URL or just closes the overlay.
 * The network methods are async void, so callers cannot await them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JaltaBex.Platform;
using Newtonsoft.Json.Linq;

namespace JaltaBex
{
	class JaltaBexSpreadViewController:JaltaBexUILayer
	{
		public const string mainSiteUrl = "http://www.spread-server.example/";

		public static string reqUrlStr = "request_ads.asp";
		public static string clickUrlStr = "click_ads.asp";
		public static string showUrlStr = "show_ads.asp";
		public static string playUrlStr = "play_game.asp";

		/// <summary>
		/// Request kinds understood by sendAsynckRequest.
		/// </summary>
		public static int REQ_SHOW = 1;
		public static int REQ_CLICK = 2;
		public static int PLAY_GAME = 3;

		/// <summary>
		/// Id reported by show and click requests and recorded by saveAdHasShow.
		/// </summary>
		public string curShowId = "";
		public string navigateToUrl = mainSiteUrl;

		/// <summary>
		/// Set of shown ids, loaded lazily from saved game data; the int values only mark presence.
		/// </summary>
		public Dictionary<string,int> idDict;

		public string idDictKey = "bundle_id_dict_key";

		public JaltaBexSpreadViewController ()
		{
		}

		/// <summary>
		/// Android requests go to a platform subdirectory of the main site.
		/// </summary>
		public string getPlatformMainUrl() {
			string mainUrl = mainSiteUrl;
			JaltaBexPlatformInfo pInfo = JaltaBexGameManager.current.platformInfo;
			if (pInfo.platform == JaltaBexPlatform.Android) {
				mainUrl = mainUrl + "android/";
			}

			return mainUrl;
		}
			
		public async void requestShowSpreadGame() {  
			
			JaltaBexConsole.writeLine("start request...");
			string id = JaltaBexGameManager.current.getBundleId ();
			// An app with an empty bundle id makes no request.
			if(id == "") return;
				
			string url = getPlatformMainUrl() + reqUrlStr ;
			string data = await  JaltaBexHttp.post(url, "bundleId="+id);
			JaltaBexConsole.writeLine("request on response:" + id + " url:"+url);
			if (data != null) {
				showResponse (data);
			} else {
				JaltaBexConsole.writeLine ("JaltaBexSpreadManager:network error...");
			}
			JaltaBexConsole.writeLine("start request end...");
		}

		/// <summary>
		/// Show and click reports send curShowId, while a play report sends the app's own bundle
		/// id; an empty id aborts the request.
		/// </summary>
		public async void sendAsynckRequest(int type) {
			string urlStr = getPlatformMainUrl();
			string id = curShowId;
			if (type == JaltaBexSpreadViewController.REQ_SHOW) {
				urlStr += showUrlStr;

			} else if (type == JaltaBexSpreadViewController.REQ_CLICK) {
				urlStr += clickUrlStr;
			} else if (type == JaltaBexSpreadViewController.PLAY_GAME) {
				id = JaltaBexGameManager.current.getBundleId ();
				urlStr += playUrlStr;
			}

			if (urlStr == "" || id == "") {
				JaltaBexConsole.writeLine("url or id is Empty!");
				return;
			}

			JaltaBexConsole.writeLine("start request...");

            string data = await JaltaBexHttp.post(urlStr, "bundleId=" + id);
			if (data != null) {
				JaltaBexConsole.writeLine ("sendAsynckRequest on response:" + data);
			} else {
				JaltaBexConsole.writeLine ("JaltaBexSpreadManager:network error...");
			}

		}
   
		/// <summary>
		/// Loads the saved dictionary only while none is held, then checks for the id as a key.
		/// </summary>
		public Boolean checkAdHasShow(string id) {
			if (idDict == null) {
				Dictionary <string,int> res = JaltaBexGameData.current.getIntDictData (idDictKey);
				if (res != null) {
					idDict = res;
				}
			}

			if (idDict != null) {
				if (idDict.ContainsKey (id)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Marks curShowId as shown and persists the whole dictionary under idDictKey.
		/// </summary>
		public void saveAdHasShow () {
			if (idDict == null) {
				idDict = new Dictionary <string,int>();
			}
			idDict [curShowId] = 1;
			JaltaBexGameData.current.setGameData(idDictKey, idDict, false); 
		}

		/// <summary>
		/// Unparseable replies are logged and ignored; a parsed reply replaces curShowId and
		/// navigateToUrl even when its image is then skipped as already shown.
		/// </summary>
		public void showResponse(string data) {
			JObject obj = null;
            try{
                obj = JaltaBexJSON.parse (data);
            }catch{
                obj = null;
            }

			if (obj != null) {
				string imageUrl = (string)obj ["imageUrl"];
				curShowId =  (string)obj ["id"];
				navigateToUrl =  (string)obj ["gameUrl"];
				if (!checkAdHasShow (curShowId)) {
					downloadImg (imageUrl);
				}
			} else {
				JaltaBexConsole.writeLine ("parse json object error...");
			}
		}

		public async void downloadImg(string url) {
			JaltaBexConsole.writeLine ("downloadImg:" + url);
			Texture2D img = await JaltaBexHttp.downImage (url);
			if (img != null) {
				showImage (img);
			} else {
				JaltaBexConsole.writeLine ("JaltaBexSpreadManager:network error...");
			}
		}

		/// <summary>
		/// Fits the image to 90% of the stage, e.g. a 1000×600 stage and a 2:1 image first give
		/// height 540 and width 1080, which is too wide, so the size becomes 900×450.
		/// </summary>
		public void showImage(Texture2D img) {
			JaltaBexConsole.writeLine ("showImage:" + img.Name);
			Vector2 stageSize = JaltaBexGame.gameSize;
			Vector2 stageCenter = JaltaBexGame.centerPos;

			JaltaBexSprite black_bg = new JaltaBexSprite ("black_background");
			black_bg.alpha = 0.75f;
			black_bg.setPosition (stageCenter);
			black_bg.size = stageSize;
			addChild (black_bg);

			float imgRatio = (float) img.Width / (float) img.Height;
			float imageHeight = stageSize.Y * 0.9f;
			float imageWidth = imageHeight * imgRatio;
			if(imageWidth > stageSize.X){
				imageWidth = stageSize.X * 0.9f;
				imageHeight = imageWidth / imgRatio;
			}

			JaltaBexConsole.writeLine ("AdSize:" + imageWidth + "," + imageHeight);

			Vector2 adSize = new Vector2 (imageWidth, imageHeight);

			Vector2 adPos = stageCenter;

			JaltaBexSprite adView = new JaltaBexSprite (img);
			adView.name = "Go";
			adView.setPosition (adPos);
			adView.size = adSize;
			adView.addEventListener ("touch_ended", onTouchView);
			addChild (adView);

			float halfWidth = imageWidth / 2;
			float halfHeight = imageHeight / 2;

			float btnWidth = 42;
			float btnHeight = 42;

			Vector2 closeSize = new Vector2 (btnWidth, btnHeight);

			// Puts the close button at the image's top-right corner, pulled 5 units inward on each
			// axis.
			Vector2 closePos = new Vector2 (adPos.X + halfWidth - 5, adPos.Y - halfHeight + 5);

			// The close button is added only if its texture exists; a tap on the image still
			// closes the overlay.
			Texture2D spread_left = JaltaBexGame.getResource ("spread_left");
			if (spread_left != null) {
				JaltaBexSprite closeView = new JaltaBexSprite (spread_left);
				closeView.setPosition(closePos);
				closeView.size = closeSize;
				closeView.name = "close";
				closeView.addEventListener ("touch_began", onTouchView);
				closeView.addEventListener ("touch_ended", onTouchView);
				closeView.addEventListener ("touch_cancel", onTouchView);
				addChild (closeView);
			}

			// Reports the show and records the id, so the same id is skipped on later requests.
			sendAsynckRequest (JaltaBexSpreadViewController.REQ_SHOW);

			saveAdHasShow ();
	
			JaltaBexConsole.writeLine("download over,showImage...");
			// Adds the layer to the UI only once, even if showImage runs again while it is shown.
			if (this.parent == null) {
				JaltaBexGameManager.current.game.addUIObject (this);
			}
		}

		/// <summary>
		/// Dims a pressed sprite and restores it on ended or cancel. An ended on either sprite
		/// removes the whole overlay, and only the sprite named "Go" also opens navigateToUrl and
		/// reports a click.
		/// </summary>
		public void onTouchView (JaltaBexEvent e) {

			JaltaBexTouchEvent evt = e as JaltaBexTouchEvent;
			JaltaBexNode curNode = e.target as JaltaBexNode; 
			if (evt.type == "touch_began") {
				curNode.alpha = 0.5f;
			} else if(evt.type == "touch_ended"){
				curNode.alpha = 1f;
				string name = evt.target.name;
				if (name == "Go") {

					JaltaBex.Platform.JaltaBexNet.openURL (navigateToUrl);
					sendAsynckRequest (JaltaBexSpreadViewController.REQ_CLICK);
				} 

				removeFromParent (true);
			} else {
				curNode.alpha = 1f;
			}
		}


	}
}
