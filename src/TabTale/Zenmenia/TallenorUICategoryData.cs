namespace TabTale.Zenmenia
{
    using UnityEngine;

    /// <summary>
    /// A tab of a scene's item menu: its prefabs, asset categories, grid and camera.
    /// </summary>
    public class TallenorUICategoryData
    {
        public GameSceneID targetSceneId;
        public string categoryName;
        public string categoryPrefabName;
        public string itemPrefabName;
        public AssetCategoryType[] assetCategoryTypes;
        public Vector2 itemGridCellVec;
        public Vector2 itemGridSpace;
        public Vector3 cameraPos;
        public Vector3 characterPos;
        public bool canChangeColor;
    }
}
