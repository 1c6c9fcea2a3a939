namespace TabTale.Zenmenia
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Creates and dresses the characters; a component of the game's root. Each character is an
    /// object of its own name under a root of its own. A scene's characters belong to the scene;
    /// the shared (main) one is kept under this controller for every scene. The cloth bundles
    /// load through here.
    /// </summary>
    public class GamePlayerDressController : GameView
    {
        private const string MainCharacterName = "MainCharacter";

        public Transform mCharacterRootTrans;
        public Transform mCharacterTrans;
        public Transform mCurCharacterTrans;
        public GameCharacterController mCharacterController;
        public GameCharacterController mCurCharacterController;

        [Inject] public GameData gameData { get; set; }

        private Dictionary<string, GameCharacterController> mCharacterControllers = new Dictionary<string, GameCharacterController>();
        private Dictionary<string, AssetBundle> mAssetBundles = new Dictionary<string, AssetBundle>();

        public string assetBundlePath
        {
            get { return "file://" + Application.streamingAssetsPath + "/"; }
        }

        /// <summary>
        /// The shared character, made on first use and kept after; a new one is dressed in the
        /// current role's recorded clothes when pDressByRecord is set. It becomes the current one.
        /// </summary>
        public GameCharacterController CreateMainCharacter(bool pDressByRecord)
        {
            if (mCharacterController == null)
            {
                mCharacterController = CreateNewCharacterTrans(MainCharacterName, DressPersonType.tallenor);
                mCharacterController.mCharacterRootTrans.SetParent(transform, false);
                mCharacterTrans = mCharacterController.mCharacterTrans;
                mCharacterRootTrans = mCharacterController.mCharacterRootTrans;
                if (pDressByRecord)
                {
                    foreach (string pClothId in gameData.GetCharacterDressRecord(gameData.curRole))
                    {
                        mCharacterController.RequestNewClothByDesign(pClothId, false);
                    }
                }
            }
            mCurCharacterController = mCharacterController;
            mCurCharacterTrans = mCharacterTrans;
            return mCharacterController;
        }

        /// <summary>
        /// A new undressed character of that name in the scene; it becomes the current one.
        /// </summary>
        public GameCharacterController CreateNewCharacterTrans(string pName, DressPersonType pPersonType, int pIndex = 0)
        {
            GameObject pRoot = new GameObject(pName + "Root");
            GameObject pCharacter = new GameObject(pName, typeof(Animator), typeof(CapsuleCollider));
            pCharacter.transform.SetParent(pRoot.transform, false);
            GameCharacterController pController = pCharacter.AddComponent<GameCharacterController>();
            pCharacter.AddComponent<GamePlayerShadowController>();
            pController.selfCharacterName = pName;
            pController.mCharacterTrans = pCharacter.transform;
            pController.mCharacterRootTrans = pRoot.transform;

            mCharacterControllers[pName] = pController;
            mCurCharacterController = pController;
            mCurCharacterTrans = pController.mCharacterTrans;
            return pController;
        }

        public void ShowOrHideCharacters(bool pShow)
        {
            foreach (GameCharacterController pController in mCharacterControllers.Values)
            {
                // A scene's characters are gone once the scene is.
                if (pController != null)
                {
                    pController.gameObject.SetActive(pShow);
                }
            }
        }

        public void RemoveCharacterController(string pName)
        {
            GameCharacterController pController;
            if (mCharacterControllers.TryGetValue(pName, out pController))
            {
                mCharacterControllers.Remove(pName);
                Destroy(pController.mCharacterRootTrans.gameObject);
            }
        }

        /// <summary>
        /// Loads the bundle at that URL once; a failed load leaves no bundle for GetAssetBundle.
        /// </summary>
        public IEnumerator DownloadAssetBundle(string pAssetId, string pUrl, int pVersion)
        {
            if (mAssetBundles.ContainsKey(pUrl + pVersion))
            {
                yield break;
            }

            WWW pWWW = WWW.LoadFromCacheOrDownload(pUrl, pVersion);
            yield return pWWW;

            if (pWWW.error != null)
            {
                Debug.LogWarning(pAssetId + " : " + pWWW.error);
                yield break;
            }
            mAssetBundles[pUrl + pVersion] = pWWW.assetBundle;
        }

        public AssetBundle GetAssetBundle(string pUrl, int pVersion)
        {
            AssetBundle pAssetBundle;
            mAssetBundles.TryGetValue(pUrl + pVersion, out pAssetBundle);
            return pAssetBundle;
        }

        /// <summary>
        /// Unloads the bundle at the end of the frame, keeping what was made from it.
        /// </summary>
        public IEnumerator UnloadByCoro(string pUrl, int pVersion)
        {
            yield return new WaitForEndOfFrame();

            AssetBundle pAssetBundle = GetAssetBundle(pUrl, pVersion);
            if (pAssetBundle != null)
            {
                pAssetBundle.Unload(false);
                mAssetBundles.Remove(pUrl + pVersion);
            }
        }
    }
}
