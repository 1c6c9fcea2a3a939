/*
 * Loads a cloth's model and material asset bundles into a TallenorAssetData and then dispatches
 * ResultClothAssetBundleSignal with it. Execute retains the command and starts two coroutines on
 * the dress controller, one over targetSMRPaths and one over targetMatPaths, which run
 * interleaved. Each calls OnDownloadFinished when done, and the second call dispatches the result
 * and releases the command. Models are instantiated, and their skinned mesh renderers are moved
 * under the dress controller, renamed to the asset id and deactivated. Materials are cloned and
 * their shader is resolved again by name, and each bundle's unload starts once its contents are
 * taken.
 */
using System.Collections;
using System.Collections.Generic;

using strange.extensions.command.impl;

using UnityEngine;

namespace TabTale.Zenmenia
{
    public class RequestAssetBundleCommand : Command
    {
        /// <summary>
        /// Counts finished coroutines; the result waits until both have finished.
        /// </summary>
        private int downloadMissionFinishNum;

        [Inject]
        public TallenorAssetData clothAssetData { get; set; }

        [Inject]
        public ResultClothAssetBundleSignal resultBundleSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        public override void Execute()
        {
            // Retain keeps the command alive past Execute until Release is called in
            // OnDownloadFinished.
            Retain();

            // The coroutines run on the dress controller because a strange Command is not a
            // MonoBehaviour.
            dressController.StartCoroutine(DownloadModelAssetsBundleProcess());
 
            dressController.StartCoroutine(DownloadMaterialAssetsBundleProcess());
        }

        private IEnumerator DownloadModelAssetsBundleProcess()
        {
            for (var i = 0; i < clothAssetData.targetSMRPaths.Length; i++)
            {
                var targetSMRPath = clothAssetData.targetSMRPaths[i];

                // Empty entries are skipped; an array with only empty entries still reaches
                // OnDownloadFinished.
                if (string.IsNullOrEmpty(targetSMRPath))
                {
                    continue;
                }

                var pModelPath = dressController.assetBundlePath + clothAssetData.targetSMRPaths[i];

                // Waits for the download to finish before the bundle is fetched from the
                // controller.
                yield return dressController.StartCoroutine(dressController.DownloadAssetBundle(clothAssetData.targetAssetId, pModelPath, clothAssetData.targetVersion));

                var pAssetBundle = dressController.GetAssetBundle(pModelPath, clothAssetData.targetVersion);

                // For a null bundle nothing is added, but the unload below is still started.
                if (pAssetBundle != null)
                {
                    var pAllSMRsList = new List<SkinnedMeshRenderer>();
                    var pAllModels = pAssetBundle.LoadAllAssets<GameObject>();
                    // The array is replaced for each bundle, so with two model paths only the last
                    // bundle's instantiated roots remain in it.
                    clothAssetData.targetTempBones = new GameObject[pAllModels.Length];

                    for (int j = 0; j < pAllModels.Length; j++)
                    {
                        var pModelObj = GameObject.Instantiate(pAllModels[j]);
                        var pAllSMRsArray = pModelObj.GetComponentsInChildren<SkinnedMeshRenderer>();

                        foreach (var pSMR in pAllSMRsArray)
                        {
                            // Reparenting pulls each renderer out of its instantiated root, which
                            // stays referenced in targetTempBones.
                            pSMR.transform.SetParent(dressController.transform);
                            pAllSMRsList.Add(pSMR);
                        }

                        clothAssetData.targetTempBones[j] = pModelObj;
                    }

                    for (int j = 0; j < pAllSMRsList.Count; j++)
                    {
                        clothAssetData.targetGameObjs.Add(pAllSMRsList[j].gameObject);
                        // Every renderer from this cloth gets the same name, the asset id.
                        pAllSMRsList[j].gameObject.name = clothAssetData.targetAssetId;
                        clothAssetData.targetSMRs.Add(pAllSMRsList[j]);
                        // Left inactive; enabling them is left to whoever receives the result.
                        pAllSMRsList[j].gameObject.SetActive(false);
                    }
                }

                // The unload starts without being awaited, so the next path begins right away.
                dressController.StartCoroutine(dressController.UnloadByCoro(pModelPath, clothAssetData.targetVersion));
            }

            OnDownloadFinished();
        }

        private IEnumerator DownloadMaterialAssetsBundleProcess()
        {
            for (var i = 0; i < clothAssetData.targetMatPaths.Length; i++)
            {
                var targetMatPath = clothAssetData.targetMatPaths[i];

                if (string.IsNullOrEmpty(targetMatPath))
                {
                    continue;
                }

                var pMaterialPath = dressController.assetBundlePath + targetMatPath;

                yield return dressController.StartCoroutine(dressController.DownloadAssetBundle(clothAssetData.targetAssetId, pMaterialPath, clothAssetData.targetVersion));

                var pAssetBundle = dressController.GetAssetBundle(pMaterialPath, clothAssetData.targetVersion);

                if (pAssetBundle != null)
                {
                    if (pAssetBundle.mainAsset != null)
                    {
                        // Main assets that are not materials are ignored.
                        if (pAssetBundle.mainAsset is Material)
                        {
                            // Object.Instantiate makes a clone, so later edits do not touch the
                            // bundle's own asset.
                            var pMaterial = GameObject.Instantiate(pAssetBundle.mainAsset) as Material;
                            // If a shader with the same name is found, it replaces the bundle's
                            // shader; otherwise the original shader stays.
                            var pShader = Shader.Find(pMaterial.shader.name);

                            if (pShader != null)
                            {
                                pMaterial.shader = pShader;
                            }

                            clothAssetData.targetMats.Add(pMaterial);
                        }
                    }
                }

                dressController.StartCoroutine(dressController.UnloadByCoro(pMaterialPath, clothAssetData.targetVersion));
            }

            OnDownloadFinished();
        }

        private void OnDownloadFinished()
        {
            downloadMissionFinishNum++;

            // Example: materials finish first, the count becomes 1 and the method returns; models
            // finish next, the count becomes 2, and the result is dispatched.
            if (downloadMissionFinishNum < 2)
                return;

            resultBundleSignal.Dispatch(clothAssetData);
            Release();
        }
    }
}
