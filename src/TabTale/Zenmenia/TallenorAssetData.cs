namespace TabTale.Zenmenia
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// An asset of the dress-up and photo menus: what it is, the bundles it loads from, and what
    /// the loading commands put in it (models, materials, icons).
    /// </summary>
    public class TallenorAssetData
    {
        public string targetAssetId;
        public AssetCategoryType targetCategoryType;
        public int targetIndex;
        public int targetVersion;
        public bool lockDefault;
        public AssetHolder AssetsHolder = new AssetHolder();

        public string[] targetSMRPaths = new string[0];
        public string[] targetMatPaths = new string[0];
        public string[] targetIconPaths = new string[0];

        public GameObject[] targetTempBones = new GameObject[0];
        public List<GameObject> targetGameObjs = new List<GameObject>();
        public List<SkinnedMeshRenderer> targetSMRs = new List<SkinnedMeshRenderer>();
        public List<Material> targetMats = new List<Material>();
        public List<Texture2D> targetIcons = new List<Texture2D>();

        /// <summary>
        /// The menu's art for the asset: its icon images, and whether the icon is a material that
        /// takes the asset's colour.
        /// </summary>
        public class AssetHolder
        {
            public List<ImageHolder> imageHolderList = new List<ImageHolder>();
            public bool iconChangeColor;
        }

        public class ImageHolder
        {
            public string imagePath;
        }
    }
}
