/*
 * Handles the privacy-policy button. It logs a click event under "Map" or "Cover_Page", depending
 * on the current scene. It then opens the policy page in the browser in the macOS editor or in an
 * in-app web view on Android; other platforms only log the event.
 */
namespace TabTale.Zenmenia
{

	using strange.extensions.command.impl;
	using UnityEngine;

	public class GameForParentButtonCommand : Command
	{
		
		[Inject] public GamePluginManager pluginMgr{ get; set; }
		[Inject] public GameData gameData {get;set;}
		public override void Execute()
		{
			string url = "http://studio.example/PrivacyPolicy.html";

			if (gameData.currentSceneId == GameSceneID.Map)
			{
				pluginMgr.LogEvent("Map", "Clicks", "Privacy_Policy");
			}
			else
			{
				pluginMgr.LogEvent("Cover_Page", "Clicks", "Privacy_Policy");
			}

			if (Application.platform == RuntimePlatform.OSXEditor)
			{
				Application.OpenURL(url);
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				EtceteraAndroid.showWebView(url);
			}
			
		}
	}
}
