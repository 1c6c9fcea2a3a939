/*
 * Loads one material bundle for each non-empty entry in targetMatPaths, one after another, and
 * appends each bundle's main asset to targetMats when it is a Material. It then dispatches
 * ResultAssetMaterialSignal and releases the command retained in Execute. Unlike the cloth bundle
 * command, the material is added as it is, with no cloning or shader lookup.
 */
using System.Collections.Generic;
using System.Collections;

using strange.extensions.command.impl;

using UnityEngine;

namespace TabTale.Zenmenia
{
	public class RequestAssetMaterialCommand : Command
	{
		[Inject]
		public TallenorAssetData tallenorAssetData { get; set; }

		[Inject]
		public ResultAssetMaterialSignal resultMaterialSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

		public override void Execute()
		{
			Retain();

            dressController.StartCoroutine(DownloadMaterialProcess());
		}

		private IEnumerator DownloadMaterialProcess()
		{
			for(int i = 0; i < tallenorAssetData.targetMatPaths.Length; i++)
			{
				if(!string.IsNullOrEmpty(tallenorAssetData.targetMatPaths[i]))
				{
					var pMaterialPath = dressController.assetBundlePath + tallenorAssetData.targetMatPaths[i];

					yield return dressController.StartCoroutine(dressController.DownloadAssetBundle(tallenorAssetData.targetAssetId, pMaterialPath, tallenorAssetData.targetVersion));
					
					var pAssetBundle = dressController.GetAssetBundle(pMaterialPath, tallenorAssetData.targetVersion);
					
					if(pAssetBundle != null) 
					{
						if(pAssetBundle.mainAsset != null) 
                        {
                            if (pAssetBundle.mainAsset is Material)
                            {
                                tallenorAssetData.targetMats.Add((Material)pAssetBundle.mainAsset);
                            }
                        }
					}

                    // The unload is not awaited; the loop continues with the next path.
                    dressController.StartCoroutine(dressController.UnloadByCoro(pMaterialPath, tallenorAssetData.targetVersion));
				}
			}

			// Dispatched even when no material was added.
			resultMaterialSignal.Dispatch(tallenorAssetData);
			OnDownloadFinished();		
		}

		private void OnDownloadFinished()
		{
			Release();
		}
	}
}
