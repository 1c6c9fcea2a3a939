namespace TabTale.Zenmenia
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// One character: it asks for each cloth's bundles, puts the cloth on when they have loaded
    /// (in place of the one it wore in that category) and keeps the dress-up choices made on it.
    /// </summary>
    public class GameCharacterController : GameView
    {
        public Transform mCharacterTrans;
        public Transform mCharacterRootTrans;
        public string selfCharacterName;

        [Inject] public RequestClothAssetBundleSignal requestClothSignal { get; set; }
        [Inject] public ResultClothAssetBundleSignal resultClothSignal { get; set; }
        [Inject] public GameData gameData { get; set; }

        private List<TallenorAssetData> mRequestClothes = new List<TallenorAssetData>();
        private Dictionary<AssetCategoryType, TallenorAssetData> mWornClothes = new Dictionary<AssetCategoryType, TallenorAssetData>();
        private Dictionary<AssetCategoryType, TallenorAssetData> mDressupStatusRef = new Dictionary<AssetCategoryType, TallenorAssetData>();

        public bool IsAllClothReady
        {
            get { return mRequestClothes.Count == 0; }
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            resultClothSignal.AddListener(OnClothReady);
        }

        protected override void OnUnRegister()
        {
            resultClothSignal.RemoveListener(OnClothReady);
            base.OnUnRegister();
        }

        /// <summary>
        /// A design cloth is known by its id, whose first part names its category: "Body_001_1"
        /// is a Basic_Body, "Hat_009_1" a DU_Hat.
        /// </summary>
        public void RequestNewClothByDesign(string pClothId, bool pIsRecord)
        {
            AssetCategoryType pType;
            string pPart = pClothId.Split('_')[0];
            if (!Enum.TryParse("Basic_" + pPart, out pType))
            {
                Enum.TryParse("DU_" + pPart, out pType);
            }
            RequestCloth(pClothId, pType, pIsRecord);
        }

        public void RequestNewClothByClothAssetData(TallenorAssetData pData, bool pIsRecord)
        {
            RequestCloth(pData.targetAssetId, pData.targetCategoryType, pIsRecord);
        }

        /// <summary>
        /// Takes off what the character wears in that cloth's category.
        /// </summary>
        public void RemoveClothByClothAssetData(TallenorAssetData pData, bool pIsRecord)
        {
            TallenorAssetData pWorn;
            if (mWornClothes.TryGetValue(pData.targetCategoryType, out pWorn))
            {
                TakeOff(pWorn);
            }
            if (pIsRecord)
            {
                mDressupStatusRef.Remove(pData.targetCategoryType);
                gameData.refreshUISelectSignal.Dispatch();
            }
        }

        /// <summary>
        /// Dresses the character in a random role's cloth of each category of the design dresses
        /// (every role lists its categories in the same order). The second flag has no use here.
        /// </summary>
        public void RandomCharacterDress(bool pIsRecord, bool pIsRecordData)
        {
            GameCharacterTypes[] pRoles = (GameCharacterTypes[])Enum.GetValues(typeof(GameCharacterTypes));
            int pCount = gameData.GameDesignDressInfos(pRoles[0]).Length;
            for (int i = 0; i < pCount; i++)
            {
                GameCharacterTypes pRole = pRoles[UnityEngine.Random.Range(0, pRoles.Length)];
                RequestNewClothByDesign(gameData.GameDesignDressInfos(pRole)[i], pIsRecord);
            }
        }

        public void ClearDressupStatusRef()
        {
            mDressupStatusRef.Clear();
        }

        public TallenorAssetData GetDressupStatusRef(AssetCategoryType pType)
        {
            TallenorAssetData pData;
            mDressupStatusRef.TryGetValue(pType, out pData);
            return pData;
        }

        public void MakeCharacterFaceToCamera(Transform pCameraTrans, Action pFinished)
        {
            Vector3 pTarget = pCameraTrans.position;
            pTarget.y = mCharacterTrans.position.y;
            mCharacterTrans.LookAt(pTarget);
            if (pFinished != null)
            {
                pFinished();
            }
        }

        /// <summary>
        /// Each request is a cloth of this character's own, which the bundle command fills with
        /// the pieces; its bundles are named after it. A recorded one is the category's dress-up
        /// choice.
        /// </summary>
        private void RequestCloth(string pClothId, AssetCategoryType pType, bool pIsRecord)
        {
            TallenorAssetData pCloth = new TallenorAssetData();
            pCloth.targetAssetId = pClothId;
            pCloth.targetCategoryType = pType;
            pCloth.targetSMRPaths = new string[] { "models/" + pClothId.ToLower() };
            pCloth.targetMatPaths = new string[] { "materials/" + pClothId.ToLower() };
            mRequestClothes.Add(pCloth);
            if (pIsRecord)
            {
                mDressupStatusRef[pType] = pCloth;
                gameData.refreshUISelectSignal.Dispatch();
            }
            requestClothSignal.Dispatch(pCloth);
        }

        private void OnClothReady(TallenorAssetData pCloth)
        {
            if (!mRequestClothes.Remove(pCloth))
            {
                return;
            }

            TallenorAssetData pWorn;
            if (mWornClothes.TryGetValue(pCloth.targetCategoryType, out pWorn))
            {
                TakeOff(pWorn);
            }
            mWornClothes[pCloth.targetCategoryType] = pCloth;

            // The model instances hold the bones the pieces are skinned to.
            foreach (GameObject pBones in pCloth.targetTempBones)
            {
                pBones.transform.SetParent(mCharacterTrans, false);
            }
            foreach (SkinnedMeshRenderer pSMR in pCloth.targetSMRs)
            {
                pSMR.transform.SetParent(mCharacterTrans, false);
                if (pCloth.targetMats.Count > 0)
                {
                    pSMR.materials = pCloth.targetMats.ToArray();
                }
                pSMR.gameObject.SetActive(true);
            }
        }

        private void TakeOff(TallenorAssetData pWorn)
        {
            mWornClothes.Remove(pWorn.targetCategoryType);
            foreach (GameObject pObj in pWorn.targetGameObjs)
            {
                Destroy(pObj);
            }
            foreach (GameObject pBones in pWorn.targetTempBones)
            {
                Destroy(pBones);
            }
        }
    }
}
