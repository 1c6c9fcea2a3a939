/*
 * Tests the character dress controller through a Harness that starts the game, runs simulated
 * frames and records signal dispatches. Each test opens a fresh Harness in a using block and calls
 * Start. It fetches bound objects with Harness.Get and drives them directly or by dispatching
 * signals. It then advances time with Harness.Run and asserts on object state and on what the
 * recorded signals received. The helpers count retained commands by reflection, build cloth data,
 * and build a dress-up item button that receives its cloth the way the menu hands it over.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using strange.extensions.command.impl;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterTests
{
    /// <summary>
    /// Reads the non-public static s_Retained collection of Command by reflection and counts its
    /// entries. Tests compare this count before and after a dispatch to see commands kept alive
    /// while their work is pending and let go once it ends. If the field were renamed, GetField
    /// would return null and the call would throw.
    /// </summary>
    static int Retained()
    {
        return ((IEnumerable)typeof(Command).GetField("s_Retained", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Cast<object>().Count();
    }

    /// <summary>
    /// Builds cloth data with one image holder whose path is "Dressup/Icon_" plus the id, so an
    /// item button has an icon to load. Locked defaults to true and index to 0, so a free item must
    /// pass locked: false.
    /// </summary>
    static TallenorAssetData Cloth(string id, AssetCategoryType type, int index = 0, bool locked = true)
    {
        TallenorAssetData data = new TallenorAssetData { targetAssetId = id, targetCategoryType = type, targetIndex = index, lockDefault = locked };
        data.AssetsHolder.imageHolderList.Add(new TallenorAssetData.ImageHolder { imagePath = "Dressup/Icon_" + id });
        return data;
    }

    /// <summary>An item button of the dress-up menu, handed its cloth as the menu does.</summary>
    static GameDressupItemView Item(TallenorAssetData data)
    {
        // Building under an inactive menu holds back the item's Awake and OnEnable until the menu
        // is activated. That way the lock, get-free, select and icon fields are assigned before
        // any start-up code of the item can read them.
        GameObject menu = Harness.Make("Menu", null);
        menu.SetActive(false);
        GameDressupItemView item = Harness.Make("Item", menu.transform, typeof(GameDressupItemView)).GetComponent<GameDressupItemView>();
        item.mLockekObj = Harness.Make("Lock", item.transform);
        item.mGetFreeObj = Harness.Make("GetFree", item.transform);
        item.mSelectObj = Harness.Make("Select", item.transform);
        item.mTargetImage = Harness.Make("Icon", item.transform, typeof(Image)).GetComponent<Image>();
        menu.SetActive(true);
        // The cloth reaches the item through the init signal, and the signal is dispatched only
        // after the menu is active.
        Harness.Get<InitUICategoryItemButtonSignal>().Dispatch(data);
        return item;
    }

    [Fact]
    public void TheMainCharacterIsMadeOnceAndKeptASceneCharacterIsShownHiddenAndRemoved()
    {
        using Harness game = new Harness();
        game.Start();
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();

        GameCharacterController main = dress.CreateMainCharacter(true);
        // A second call hands back the same controller, so the main character is made only once.
        Assert.Same(main, dress.CreateMainCharacter(true));
        Assert.NotNull(main.GetComponent<Animator>());
        Assert.NotNull(main.GetComponent<CapsuleCollider>());
        Assert.Same(main.transform, dress.mCharacterTrans);
        Assert.Same(main.transform.parent, dress.mCharacterRootTrans);
        // Cloth loads over frames, so the character is not ready right after creation but is ready
        // after half a second of simulated time.
        Assert.False(main.IsAllClothReady);
        Harness.Run(0.5f);
        Assert.True(main.IsAllClothReady);

        GameCharacterController bath = dress.CreateNewCharacterTrans("bathCharacter", DressPersonType.tallenor, 0);
        GameCharacterController clinic = dress.CreateNewCharacterTrans("TempClinicCharacter", DressPersonType.tallenor);
        Assert.Equal("bathCharacter", bath.selfCharacterName);
        Assert.Equal("TempClinicCharacter", clinic.mCharacterTrans.name);
        // The character created last becomes the current one, while mCharacterController keeps
        // pointing at the main character.
        Assert.Same(clinic, dress.mCurCharacterController);
        Assert.Same(clinic.transform, dress.mCurCharacterTrans);
        Assert.Same(main, dress.mCharacterController);

        dress.ShowOrHideCharacters(false);
        // One call hides or shows the main and the scene characters together.
        Assert.False(main.gameObject.activeSelf || bath.gameObject.activeSelf);
        dress.ShowOrHideCharacters(true);
        Assert.True(main.gameObject.activeSelf && bath.gameObject.activeSelf);

        dress.RemoveCharacterController(clinic.selfCharacterName);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        // Removing the clinic character and loading the Map scene destroys both scene characters.
        // Unity's overloaded == makes destroyed objects compare equal to null, while the main
        // character survives the scene change.
        Assert.True(clinic == null && bath == null);
        Assert.True(main != null);
        dress.ShowOrHideCharacters(false);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void DressingByDesignAsksForEveryClothOfTheRoleAndReleasesTheCommandOnceAllAreReady()
    {
        using Harness game = new Harness();
        game.Start();
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();
        GameCharacterController baby = dress.CreateNewCharacterTrans("baby", DressPersonType.tallenor);
        List<TallenorAssetData> asked = Harness.Record(Harness.Get<RequestClothAssetBundleSignal>());
        List<TallenorAssetData> answered = Harness.Record(Harness.Get<ResultClothAssetBundleSignal>());
        // Baseline taken after Start, because commands may already be retained before the design
        // dispatch.
        int retained = Retained();

        // Dressing Bella's design asks for every cloth that GameDesignDressInfos lists, in that
        // order and with the body first.
        Harness.Get<GameDesignDressSignal>().Dispatch(GameCharacterTypes.Bella, baby);
        Assert.Equal(Harness.Get<GameData>().GameDesignDressInfos(GameCharacterTypes.Bella), asked.Select(c => c.targetAssetId));
        Assert.Equal(AssetCategoryType.Basic_Body, asked[0].targetCategoryType);
        Assert.False(baby.IsAllClothReady);
        // While the cloth is loading, the retained count grows by one for the design command and
        // one for each cloth request. For example, five asked cloths add six.
        Assert.Equal(retained + 1 + asked.Count, Retained());

        Harness.Run(0.5f);
        Assert.True(baby.IsAllClothReady);
        Assert.Equal(asked.Count, answered.Count);
        // Once every request is answered, the count drops back to the baseline, so no command
        // stays retained.
        Assert.Equal(retained, Retained());
        // After dressing, GetAssetBundle returns null for the first cloth's first mesh path.
        Assert.Null(dress.GetAssetBundle(dress.assetBundlePath + asked[0].targetSMRPaths[0], 0));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void ARecordedClothIsItsCategorysChoiceAndADesignIdNamesTheCategory()
    {
        using Harness game = new Harness();
        game.Start();
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();
        GameCharacterController first = dress.CreateNewCharacterTrans("first", DressPersonType.tallenor);
        GameCharacterController second = dress.CreateNewCharacterTrans("second", DressPersonType.tallenor);

        // With true the cloth is recorded as its category's choice; with false the cloth is
        // dressed but not recorded, so the second character has no hat status.
        first.RequestNewClothByDesign("Hat_009_1", true);
        second.RequestNewClothByDesign("Hat_009_1", false);
        // The design id alone decides the category: a "Body_" id is recorded under Basic_Body.
        second.RequestNewClothByDesign("Body_001_1", true);
        Harness.Run(0.5f);
        Assert.True(first.IsAllClothReady && second.IsAllClothReady);
        Assert.Equal("Hat_009_1", first.GetDressupStatusRef(AssetCategoryType.DU_Hat).targetAssetId);
        Assert.Null(second.GetDressupStatusRef(AssetCategoryType.DU_Hat));
        Assert.Equal("Body_001_1", second.GetDressupStatusRef(AssetCategoryType.Basic_Body).targetAssetId);
        // Clearing drops every recorded choice of this character.
        second.ClearDressupStatusRef();
        Assert.Null(second.GetDressupStatusRef(AssetCategoryType.Basic_Body));
    }

    [Fact]
    public void AnItemButtonShowsItsIconDressesAndUndressesAndALockedOneAsksForAnAdOrTheMiniStore()
    {
        using Harness game = new Harness();
        game.Start();
        // Gives the scene a Camera.main, which Unity finds through the MainCamera tag.
        Harness.Make("Camera", null, typeof(Camera)).tag = "MainCamera";
        GameCharacterController baby = Harness.Get<GamePlayerDressController>().CreateMainCharacter(false);
        List<bool> miniStore = Harness.Record(Harness.Get<GameShowMiniStoreSignal>());

        // An unlocked item loads its icon from the holder path and shows none of its lock,
        // get-free or select overlays.
        GameDressupItemView hat = Item(Cloth("Hat_009_1", AssetCategoryType.DU_Hat, locked: false));
        Assert.NotNull(hat.mTargetImage.sprite);
        Assert.False(hat.mLockekObj.activeSelf || hat.mGetFreeObj.activeSelf || hat.mSelectObj.activeSelf);
        // The first click dresses the hat and marks it selected. After the cloth has loaded, a
        // second click takes the hat off again.
        hat.OnPointerClick(null);
        Assert.Equal("Hat_009_1", baby.GetDressupStatusRef(AssetCategoryType.DU_Hat).targetAssetId);
        Assert.True(hat.mSelectObj.activeSelf);
        Harness.Run(0.5f);
        hat.OnPointerClick(null);
        Assert.Null(baby.GetDressupStatusRef(AssetCategoryType.DU_Hat));
        Assert.False(hat.mSelectObj.activeSelf);

        ((RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>()).MakeReady(true);
        // With a rewarded ad ready, a locked item at index 1 offers it for free. Clicking the item
        // records the rewarded grant for that id and hides both overlays.
        GameDressupItemView shoes = Item(Cloth("Shoes_002_1", AssetCategoryType.DU_Shoes, 1));
        Assert.True(shoes.mGetFreeObj.activeSelf);
        shoes.OnPointerClick(null);
        Assert.True(Harness.Get<GameData>().GetExistRvButtonData("Shoes_002_1"));
        Assert.False(shoes.mLockekObj.activeSelf || shoes.mGetFreeObj.activeSelf);

        // This locked item shows the lock instead. Clicking it asks for the mini store once, with
        // false, and dresses nothing.
        GameDressupItemView top = Item(Cloth("Top_003_1", AssetCategoryType.DU_Top, 1));
        Assert.True(top.mLockekObj.activeSelf);
        top.OnPointerClick(null);
        Assert.Equal(new[] { false }, miniStore);
        Assert.Null(baby.GetDressupStatusRef(AssetCategoryType.DU_Top));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void AnItemIsUnlockedByAllItemsOrADefaultDressAndEveryThirdNeverOffersAnAd()
    {
        using Harness game = new Harness();
        game.Start();
        GameData data = Harness.Get<GameData>();
        RewardedAds ads = (RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>();
        Harness.Get<GamePlayerDressController>().CreateMainCharacter(false);

        // The default-locked body item shows no lock, which the test's name ties to the default
        // dress.
        Assert.False(Item(Cloth("Body_001_1", AssetCategoryType.Basic_Body)).mLockekObj.activeSelf);
        ads.MakeReady(false);
        // With no ad ready, a locked hat at index 2 shows the lock.
        Assert.True(Item(Cloth("Hat_002_1", AssetCategoryType.DU_Hat, 2)).mLockekObj.activeSelf);
        GameDressupItemView hat = Item(Cloth("Hat_003_1", AssetCategoryType.DU_Hat, 3));
        // Clicking the index 3 hat grants nothing for its id, and the hat stays locked.
        hat.OnPointerClick(null);
        Assert.False(data.GetExistRvButtonData("Hat_003_1"));
        Assert.True(hat.mLockekObj.activeSelf);

        // Owning the all-items product unlocks items made afterwards.
        Harness.Own(GameProductId.AllItems);
        Assert.False(Item(Cloth("Hat_005_1", AssetCategoryType.DU_Hat, 5)).mLockekObj.activeSelf);
    }

    [Fact]
    public void AFaceliftMorphsEachChannelAndTheSkinTakesTheRoleColourOrTexture()
    {
        using Harness game = new Harness();
        game.Start();
        GameCharacterController baby = Harness.Get<GamePlayerDressController>().CreateNewCharacterTrans("baby", DressPersonType.tallenor);
        // The object names carry the asset ids: the texture step below expects Skin/head_002 and
        // Skin/body_002 on the objects named Head_002_1 and Body_002_1, and it leaves the hair
        // untouched.
        GameObject head = Harness.Make("Head_002_1", baby.transform, typeof(SkinnedMeshRenderer), typeof(MegaMorph));
        GameObject eye = Harness.Make("EyeColor_001_1", baby.transform, typeof(MegaMorph));
        SkinnedMeshRenderer body = Harness.Make("Body_002_1", baby.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        SkinnedMeshRenderer hair = Harness.Make("Hair_002_1", baby.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        // Counts the design-finished dispatches; exactly one is expected after all three steps.
        int finished = 0;
        Harness.Get<GameDesignCharacterFinishedSignal>().AddListener(() => finished++);

        Harness.Get<GameDesignFaceliftSignal>().Dispatch(GameCharacterTypes.Kelly, baby);
        // Kelly's facelift sets head morph channel 1 to 100 and channels 0 and 2 to 0, and it sets
        // eye channel 1 to 100.
        Assert.Equal(new[] { 0f, 100f, 0f }, Enumerable.Range(0, 3).Select(i => head.GetComponent<MegaMorph>().GetPercent(i)));
        Assert.Equal(100f, eye.GetComponent<MegaMorph>().GetPercent(1));

        // Bella's colour step tints the head and body renderers red and leaves the hair at the
        // default white.
        Harness.Get<GameDesignSkinColorByColorSignal>().Dispatch(GameCharacterTypes.Bella, baby);
        Assert.Equal(Color.red, head.GetComponent<SkinnedMeshRenderer>().material.color);
        Assert.Equal(Color.red, body.material.color);
        Assert.Equal(Color.white, hair.material.color);

        Harness.Get<GameDesignSkinColorByTextureSignal>().Dispatch(GameCharacterTypes.Kelly, baby);
        Assert.Same(Resources.Load<Texture>("Skin/head_002"), head.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
        Assert.Same(Resources.Load<Texture>("Skin/body_002"), body.material.mainTexture);
        Assert.Null(hair.material.mainTexture);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void IconAndMaterialRequestsLoadInTurnAndAnswerWithTheirResults()
    {
        using Harness game = new Harness();
        game.Start();
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();
        string png = Path.Combine(Application.persistentDataPath, "album.png");
        // Writes a 4×2 PNG to disk so that the album icon is loaded from a file path; the width of
        // 4 checked below shows that the file was read.
        File.WriteAllBytes(png, new Texture2D(4, 2, TextureFormat.ARGB32, false).EncodeToPNG());
        TallenorAssetData album = new TallenorAssetData { targetCategoryType = AssetCategoryType.Photo_AlbumImage, targetIconPaths = new[] { png } };
        // The album's icon slot holds null beforehand, and the loaded texture fills index 0.
        album.targetIcons.Add(null);
        TallenorAssetData hat = new TallenorAssetData { targetAssetId = "Hat_009_1", targetIconPaths = new[] { "icons/hat_009_1", "" }, targetMatPaths = new[] { "materials/hat_009_1", "materials/hat_009_2" } };
        List<TallenorAssetData> icons = Harness.Record(Harness.Get<ResultAssetIconSignal>());
        List<TallenorAssetData> materials = Harness.Record(Harness.Get<ResultAssetMaterialSignal>());

        // Two icon requests and one material request are dispatched before any frame runs. After
        // half a second, the result signals answer in request order.
        Harness.Get<RequestAssetIconSignal>().Dispatch(album);
        Harness.Get<RequestAssetIconSignal>().Dispatch(hat);
        Harness.Get<RequestAssetMaterialSignal>().Dispatch(hat);
        Harness.Run(0.5f);
        Assert.Equal(new[] { album, hat }, icons);
        Assert.Equal(new[] { hat }, materials);
        Assert.Equal(4, album.targetIcons[0].width);
        // The hat is answered but ends with no icons or materials in its lists.
        Assert.Empty(hat.targetIcons);
        Assert.Empty(hat.targetMats);
        // After the material request, GetAssetBundle returns null for the hat's second material
        // path.
        Assert.Null(dress.GetAssetBundle(dress.assetBundlePath + "materials/hat_009_2", 0));
        Assert.Empty(game.Errors);
    }
}
