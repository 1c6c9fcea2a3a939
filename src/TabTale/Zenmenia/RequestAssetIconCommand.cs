/*
 * Fills tallenorAssetData.targetIcons for each non-empty icon path, then dispatches
 * ResultAssetIconSignal and releases the command retained in Execute. Photo album images are read
 * from local files through WWW and written into targetIcons at the same index. Other categories
 * load an asset bundle and append its main texture. Paths are handled one at a time, in order.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
	public class RequestAssetIconCommand : Command
	{
		[Inject]
		public TallenorAssetData tallenorAssetData { get; set; }

		[Inject]
		public ResultAssetIconSignal resultIconSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

		public override void Execute()
		{
			Retain();
            dressController.StartCoroutine(DownloadAssetIconProcess());
		}

		private IEnumerator DownloadAssetIconProcess()
		{
			for(int i = 0; i < tallenorAssetData.targetIconPaths.Length; i++)
			{
				if(!string.IsNullOrEmpty(tallenorAssetData.targetIconPaths[i]))
				{
					// The album branch writes by index, so targetIcons must already hold an entry
					// at i; the bundle branch appends instead.
					if(tallenorAssetData.targetCategoryType == AssetCategoryType.Photo_AlbumImage)
					{
						var pIconPath = "file://" + tallenorAssetData.targetIconPaths[i];

						Debug.LogWarning("RequestAssetIconCommand {"+pIconPath + " : " + pIconPath+"}");

                        WWW www = new WWW(pIconPath);

						yield return www;

						// On error the slot is left as it was and the loop moves on to the next
						// path.
						if (www.error != null)
						{ 
							Debug.LogWarning("www error : " + www.error);
						}
						else
						{
							tallenorAssetData.targetIcons[i] = www.texture; 
						}
						www.Dispose();
					}
					else
					{
						var pIconPath = dressController.assetBundlePath + tallenorAssetData.targetIconPaths[i];

						yield return dressController.StartCoroutine(dressController.DownloadAssetBundle(tallenorAssetData.targetAssetId, pIconPath, tallenorAssetData.targetVersion));
						
						var pAssetBundle = dressController.GetAssetBundle(pIconPath, tallenorAssetData.targetVersion);
					
						if(pAssetBundle != null ) 
						{
							if(pAssetBundle.mainAsset != null) 
                            {
                                if (pAssetBundle.mainAsset is Texture2D)
                                {
                                    // Main assets that are not Texture2D add nothing.
                                    tallenorAssetData.targetIcons.Add((Texture2D)pAssetBundle.mainAsset);
                                }
                            }
						}

                        // Waits one frame before the bundle's unload is started.
                        yield return new WaitForEndOfFrame();

                        dressController.StartCoroutine(dressController.UnloadByCoro(pIconPath, tallenorAssetData.targetVersion));
					}
				}
			}

			// Dispatched even when every path was empty or failed, so the receiver always gets a
			// reply.
			resultIconSignal.Dispatch(tallenorAssetData);
			OnDownloadIconFinished();		
		}

		private void OnDownloadIconFinished()
		{
			Release();
		}
	}
}
