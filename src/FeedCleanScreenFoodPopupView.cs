/*
 * Runs a clean-the-screen food popup. An init signal picks two texture names for the food type and
 * gives each RawImage a runtime copy of one of them. It lays the images out (centre plus left or
 * right slots), pops them in and slides the tool panel on. A finished signal slides the tool out,
 * closes when that ends and spawns a particle; a close signal or level load closes at once. The
 * copies are kept so OnUnRegister can destroy them.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using UnityEngine.UI;
using TabTale.Zenmenia;

public class FeedCleanScreenFoodPopupView : GameView {

	public List<RawImage> allFoodImages;
    public List<Vector3> allLeftPos;
    public List<Vector3> allRightPos;

    public GameObject toolParent;
    public GameObject finishedParticle;

    /// <summary>
    /// Local x of the tool panel when shown and hidden; OnRegister starts it at hidePosX.
    /// </summary>
    public float showPosX = 100f;
    public float hidePosX = -200f;

    // Runtime copies of the food textures, destroyed with the popup.
    List<Texture2D> foodTextureCopies = new List<Texture2D>();

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();

        Vector3 toolPos = toolParent.transform.localPosition;
        toolPos.x = hidePosX;
        toolParent.transform.localPosition = toolPos;

        gameData.initCleanScreenFoodSignal.AddListener(ProcessInitCleanFoodEvent);
        gameData.closeCleanScreenGameSignal.AddListener(ClosePopupView);
        gameData.finishedCleanScreenGameSignal.AddListener(ProcessClosePopupEvent);

        loadLevelSignal.AddListener(ProcessLoadLevelEvent);
    }

    protected override void OnUnRegister()
    {
        for (int i=0; i< foodTextureCopies.Count; i++)
        {
            Destroy(foodTextureCopies[i]);
        }
        for (int i=0; i< allFoodImages.Count; i++)
        {
            allFoodImages[i] = null;
        }

        toolParent = null;
        finishedParticle = null;

        gameData.initCleanScreenFoodSignal.RemoveListener(ProcessInitCleanFoodEvent);
        gameData.closeCleanScreenGameSignal.RemoveListener(ClosePopupView);
        gameData.finishedCleanScreenGameSignal.RemoveListener(ProcessClosePopupEvent);

        loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);

        base.OnUnRegister();
    }

    /// <summary>
    /// Unsubscribes before closing; OnUnRegister removes it again.
    /// </summary>
    void ProcessLoadLevelEvent(GameSceneID pSceneId)
    {
        loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
        ClosePopupView();
    }

    void ProcessInitCleanFoodEvent (FeedFoodType pType)
    {
        // Removed on the first call, so setup runs once per popup even if the signal repeats.
        gameData.initCleanScreenFoodSignal.RemoveListener(ProcessInitCleanFoodEvent);
        string[] allFoodTextures = null;
        switch (pType)
        {
            case FeedFoodType.Porridge:
                allFoodTextures = new string[2]{"oatmeal_01", "oatmeal_02"};
                break;
            case FeedFoodType.Icecream:
                allFoodTextures = new string[2]{"icecream_01", "icecream_02"};
                break;
            case FeedFoodType.Milk:
                allFoodTextures = new string[2]{"milk_01", "milk_02"};
                break;
        }

        // Food types other than the three above give null, so the images keep their textures and
        // the tool stays hidden.
        if (allFoodTextures == null || allFoodTextures.Length < 1)
        {
            return;
        }

        for (int i=0; i< allFoodImages.Count; i++)
        {
            // Each image gets its own copy, so destroying the copies in OnUnRegister leaves the
            // loaded asset itself alone.
            Texture2D foodTexture2d = Resources.Load<Texture2D>(allFoodTextures.GetRandomItem());
            foodTexture2d = Instantiate(foodTexture2d);
            foodTextureCopies.Add(foodTexture2d);
            allFoodImages[i].texture = foodTexture2d;
            allFoodImages[i].SetNativeSize();
        }

        Vector3 randomScale = Vector3.zero;
        // Layout happens only for two or three images; with other counts the textures change but
        // positions and scales don't. Each image starts at zero scale and tweens over 0.3 s: 0.9
        // to 1 (or 1.1 with three) for the centre image, 0.5 to 1 for side images.
        switch (allFoodImages.Count)
        {
            case 2:
                allFoodImages[0].transform.localPosition = Vector3.zero;
                randomScale = Vector3.one * Random.Range(0.9f, 1f);
                allFoodImages[0].transform.localScale = Vector3.zero;
                LeanTween.scale(allFoodImages[0].gameObject, randomScale, 0.3f).setEase(LeanTweenType.easeOutBack);

                // About half the time the second image takes a left slot, otherwise a right one.
                Vector3 randPos = UnityEngine.Random.value > 0.5f ? allLeftPos.GetRandomItem() : allRightPos.GetRandomItem();
                allFoodImages[1].transform.localPosition = randPos;
                randomScale = Vector3.one * Random.Range(0.5f, 1f);
                allFoodImages[1].transform.localScale = Vector3.zero;
                LeanTween.scale(allFoodImages[1].gameObject, randomScale, 0.3f).setEase(LeanTweenType.easeOutBack);
                break;
            case 3:
                allFoodImages[0].transform.localPosition = Vector3.zero;
                randomScale = Vector3.one * Random.Range(0.9f, 1.1f);
                allFoodImages[0].transform.localScale = Vector3.zero;
                LeanTween.scale(allFoodImages[0].gameObject, randomScale, 0.3f).setEase(LeanTweenType.easeOutBack);

                allFoodImages[1].transform.localPosition = allLeftPos.GetRandomItem();
                randomScale = Vector3.one * Random.Range(0.5f, 1f);
                allFoodImages[1].transform.localScale = Vector3.zero;
                LeanTween.scale(allFoodImages[1].gameObject, randomScale, 0.3f).setEase(LeanTweenType.easeOutBack);

                allFoodImages[2].transform.localPosition = allRightPos.GetRandomItem();
                randomScale = Vector3.one * Random.Range(0.5f, 1f);
                allFoodImages[2].transform.localScale = Vector3.zero;
                LeanTween.scale(allFoodImages[2].gameObject, randomScale, 0.3f).setEase(LeanTweenType.easeOutBack);
                break;
        }

        LeanTween.moveLocalX(toolParent, showPosX, 0.3f);
    }

    /// <summary>
    /// The tool slides out over 0.3 s and the popup closes when it arrives. The particle, if set,
    /// goes under the popup's parent at its centre and is destroyed after 10 s.
    /// </summary>
    void ProcessClosePopupEvent()
    {
        LeanTween.moveLocalX(toolParent, hidePosX, 0.3f).setOnComplete(ClosePopupView);

        if (finishedParticle != null)
        {
            GameObject particleObj = Instantiate(finishedParticle);
            particleObj.transform.SetParent(transform.parent);
            // Puts the particle on the layer named UI.
            particleObj.layer = LayerMask.NameToLayer("UI");
            particleObj.transform.localScale = new Vector3(800, 600, 2);
            particleObj.transform.localPosition = Vector3.zero;

            Destroy(particleObj, 10);
        }
    }

    /// <summary>
    /// Shared by the close signal, the level load and the end of the tool slide-out.
    /// </summary>
    void ClosePopupView()
    {
        GetComponent<AppModalView>().Close();
    }
}
