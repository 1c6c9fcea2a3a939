/*
 * Drives the Bath scene through a Harness and checks what each tool does. Enter builds the scene's
 * objects under Harness.Scene: tools, targets, the traces control, and the scene manager with its
 * fields set by Harness.Woken. It then dispatches GameLoadLevelSignal with GameSceneID.Bath and
 * calls Run(2f) before handing back the Bath record. Each Fact opens its own Harness in a using
 * and calls Start before entering. It then plays a tool through Drop and further pointer calls,
 * moves time on with Harness.Run, and checks transforms, animator states, particle systems and the
 * water and traces alphas. Pointer events carry screen points that Camera.main projects from world
 * points, so the tagged main camera built in Enter is what makes a drop reach its target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class BathTests
{
    /// <summary>What the Bath scene holds that the tests reach.</summary>
    class Bath
    {
        public GameBathroomSceneManager manager;
        public BathroomWaterTracesControl traces;
        public BathroomBashBoottlesView bottles;
        public BathroomBrushDragView brush;
        public BathroomShowerHeadsView shower;
        public BathroomDivingEquipmentView wiper;
        public BathroomDuckView duck;
        public BathroomDiveView goggles;
        public BathroomUIControl ui;
        public BathroomCheckList checklist;
        /// <summary>
        /// Looked up by name on each read; the first test checks that the dressed character in the
        /// scene bears the name bathCharacter.
        /// </summary>
        public Animator Character { get { return GameObject.Find("bathCharacter").GetComponent<Animator>(); } }
    }

    static GameObject Asset(string name)
    {
        GameObject go = new GameObject(name);
        // These objects become the manager's leaf, foam and hit prefabs, and the first test
        // expects their clones, named with (Clone), under Bip001 Head.
        EngineLoop.MakeAsset(go);
        return go;
    }

    /// <summary>A collider that stands for a game item.</summary>
    static GameObject Target(string name, Transform parent, GameItemID id, Vector3 position)
    {
        // The id on GameItemIDColliderObject says which tool the collider answers to. The position
        // is local to the parent, so the four sponge pieces under Leaf all sit at its origin.
        GameObject go = Harness.Make(name, parent, typeof(BoxCollider), typeof(GameItemIDColliderObject));
        go.GetComponent<GameItemIDColliderObject>().m_GameItemID = id;
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A tool in its slot, with its done tick and its tip; it accepts every drop unless refuse.</summary>
    static T Tool<T>(string name, Transform canvas, Transform top, GameObject stars, bool refuse, GameItemID id) where T : TallenorUIDragView
    {
        // The slot is the tool's parent, which the tests read back to check that a finished or
        // refused tool has returned there.
        Transform slot = Harness.Make(name + "Slot", canvas, typeof(RectTransform)).transform;
        // randomArrayOld holds the single value !refuse: { true } for a normal scene, { false }
        // for the refusal test. finishedParticle is the Stars asset whose clone the tests then
        // find in the slot.
        T tool = Harness.Woken<T>(name, slot, ("moveParent", top), ("finishedParticle", stars), ("randomArrayOld", new List<bool> { !refuse }));
        // Image_Done starts at scale zero; Done reads this scale, and the tests take Vector3.one
        // as the finished tick.
        Harness.Make("Image_Done", tool.transform, typeof(RectTransform)).transform.localScale = Vector3.zero;
        Harness.Set(tool, "m_TriggerPoint", Harness.Make("Tip", tool.transform, typeof(RectTransform)).transform);
        // Every tool but the goggles gets its item id set here.
        if (typeof(T) != typeof(BathroomDiveView)) Harness.Set(tool, "m_ItemID", id);
        return tool;
    }

    static Vector3 Done(Component tool) { return tool.transform.Find("Image_Done").localScale; }

    static Vector3 Position(string name) { return GameObject.Find(name).transform.position; }

    static PointerEventData At(Vector3 world)
    {
        // The event carries the screen point of that world point as seen by the main camera.
        return Harness.Pointer(Camera.main.WorldToScreenPoint(world));
    }

    /// <summary>Presses the tool and drags it onto that point of the world.</summary>
    static void Drop(TallenorUIDragView tool, Vector3 world)
    {
        // Press, begin and one drag frame, all at the same point, with no OnEndDrag or
        // OnPointerUp, so the tool stays held until a test lets it go.
        tool.OnPointerDown(At(world));
        tool.OnBeginDrag(At(world));
        tool.OnDrag(At(world));
    }

    /// <summary>Enters the Bath scene, built as the scene file holds it.</summary>
    static Bath Enter(bool refuse = false)
    {
        Bath s = new Bath();
        Harness.Scene("Bath", () =>
        {
            Harness.Make("EventSystem", null, typeof(EventSystem));
            // Tagged MainCamera so that Camera.main, which At uses, finds it. It is orthographic
            // and placed at z -10 in front of the targets at z 0.
            GameObject main = Harness.Make("Main Camera", null, typeof(Camera));
            main.tag = "MainCamera";
            main.GetComponent<Camera>().orthographic = true;
            main.transform.position = new Vector3(0, 0, -10);
            // The UI camera parents Canvas_UI, under which every tool and UI object is made.
            GameObject uiCamera = Harness.Make("Camera_UI", null, typeof(Camera));
            uiCamera.tag = "UICamera";
            uiCamera.GetComponent<Camera>().orthographic = true;
            Transform canvas = Harness.Make("Canvas_UI", uiCamera.transform, typeof(RectTransform)).transform;
            Transform top = Harness.Make("Top", canvas, typeof(RectTransform)).transform;
            // These particle systems start stopped, so when a test sees isPlaying it shows that
            // the game started them.
            foreach (string name in new[] { "spray", "bubble", "laber", "EX" })
                Harness.Make(name, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>().playOnAwake = false;
            foreach (string name in new[] { "ToolsUI", "BgMask", "Diving", "Wan", "TipStart", "TipEnd", "UIRight", "Waters" })
                Harness.Make(name, canvas, typeof(RectTransform));
            Harness.Make("Mask", canvas, typeof(RectTransform), typeof(Mask));
            Harness.Make("Bip001 Head", null);
            Harness.Make("bottom", null);
            Harness.Make("head", null, typeof(SkinnedMeshRenderer));
            Harness.Make("body", null, typeof(SkinnedMeshRenderer));
            Harness.Make("babybossSPA", null, typeof(AudioSource));
            Harness.Make("bathroom@dive", null, typeof(Animator));
            // The targets sit apart: Body three units right, the duck target three left, the
            // goggle target three up. A drop at (0, -4, 0) therefore lands on none of them.
            Target("Body", null, GameItemID.Bath_Water, new Vector3(3, 0, 0));
            Target("DuckTarget", null, GameItemID.Bath_Duck, new Vector3(-3, 0, 0));
            Target("GoggleTarget", null, GameItemID.Bath_Goggle, new Vector3(0, 3, 0));
            GameObject mat = Harness.Make("WaterTracesMat", null, typeof(MeshRenderer));
            mat.GetComponent<MeshRenderer>().sharedMaterial = Resources.Load<ProceduralMaterial>("Bathroom/WaterTraces");
            s.traces = Harness.Make("WaterTraces", null, typeof(BathroomWaterTracesControl)).GetComponent<BathroomWaterTracesControl>();
            // The traces control works on a renderer whose shared material is the
            // ProceduralMaterial from Bathroom/WaterTraces; its water and traces alphas are what
            // the tests read.
            s.traces.mWaterTracesMat = mat;

            GameObject leaf = Asset("Leaf");
            // Four sponge pieces, which the brush test counts down from.
            for (int i = 0; i < 4; i++) Target("Leaf" + i, leaf.transform, GameItemID.Bath_Sponge, Vector3.zero);
            GameObject foam = Asset("Foam");
            // Two foam targets: i = 0 gives x = -1 and i = 1 gives x = 1. Each carries a
            // MeshRenderer and a BathroomFoamControl.
            for (int i = 0; i < 2; i++) Target("Foam" + i, foam.transform, GameItemID.Bath_BashBootles, new Vector3(i * 2 - 1, 0, 0)).AddComponent<MeshRenderer>().gameObject.AddComponent<BathroomFoamControl>();
            GameObject hit = Asset("Hit");
            // The hit prefab's Face is a SphereCollider tagged Hit.
            Harness.Make("Face", hit.transform, typeof(SphereCollider)).tag = "Hit";
            GameObject stars = Asset("Stars");

            s.bottles = Tool<BathroomBashBoottlesView>("Image_BashBottles", canvas, top, stars, refuse, GameItemID.Bath_BashBootles);
            s.brush = Tool<BathroomBrushDragView>("Image_Sponge", canvas, top, stars, refuse, GameItemID.Bath_Sponge);
            // The shower and the diving equipment both answer Bath_Water, the same id as the Body
            // target.
            s.shower = Tool<BathroomShowerHeadsView>("Image_ShowerHeads", canvas, top, stars, refuse, GameItemID.Bath_Water);
            s.wiper = Tool<BathroomDivingEquipmentView>("Image_DivingEquipment", canvas, top, stars, refuse, GameItemID.Bath_Water);
            s.duck = Tool<BathroomDuckView>("Image_Duck", canvas, top, stars, refuse, GameItemID.Bath_Duck);
            s.duck.mDuckAinmator = Harness.Make("Duck", canvas, typeof(Animator)).GetComponent<Animator>();
            s.goggles = Tool<BathroomDiveView>("Goggles", canvas, top, stars, refuse, GameItemID.Bath_Goggle);
            s.goggles.gameObject.AddComponent<Image>();
            s.goggles.hand = Harness.Make("Hand", canvas);
            s.goggles.tip = Harness.Make("GogglesTip", canvas);
            s.goggles.diving = GameObject.Find("Diving");
            s.goggles.bg = GameObject.Find("BgMask");
            s.ui = Harness.Make("UI", canvas, typeof(BathroomUIControl)).GetComponent<BathroomUIControl>();
            s.ui.UIRight = GameObject.Find("UIRight");
            s.ui.UIHand = Harness.Make("UIHand", canvas);
            // The UI hand's Image starts inactive and the shua image disabled; the refusal test
            // checks that both get switched on.
            Harness.Make("Image", s.ui.UIHand.transform).SetActive(false);
            s.ui.shua = Harness.Make("Shua", canvas, typeof(Image)).GetComponent<Image>();
            s.ui.shua.enabled = false;
            s.checklist = Harness.Woken<BathroomCheckList>("Checklist", canvas);
            Transform bubble = Harness.Make("ThinkBubble", canvas).transform;
            // The think bubble's icon is the Image inside Cloud, whose sprite the idle test
            // expects to be set.
            Harness.Make("Icon", Harness.Make("Cloud", bubble).transform, typeof(Image));

            // first to fifth are the Image_Done objects of brush, bottles, shower, wiper and duck,
            // in that order. The celebration test scales these five to one.
            s.manager = Harness.Woken<GameBathroomSceneManager>("SceneManager", null,
                ("toolsUIParent", GameObject.Find("ToolsUI")), ("maskUI", GameObject.Find("Mask")), ("mBathroomLeafPrefab", leaf),
                ("mBathroomFoamPrefab", foam), ("mHitPrefab", hit), ("thinkBubbleParent", bubble.gameObject),
                ("bgmask", GameObject.Find("BgMask")), ("diving", GameObject.Find("Diving")), ("wan", GameObject.Find("Wan")),
                ("first", s.brush.transform.Find("Image_Done").gameObject), ("second", s.bottles.transform.Find("Image_Done").gameObject),
                ("third", s.shower.transform.Find("Image_Done").gameObject), ("fourth", s.wiper.transform.Find("Image_Done").gameObject),
                ("fifth", s.duck.transform.Find("Image_Done").gameObject), ("startPos", GameObject.Find("TipStart")),
                ("endPos", GameObject.Find("TipEnd")), ("EX", GameObject.Find("EX").GetComponent<ParticleSystem>()));
            // The goggles, duck and UI all point their click to the manager, so its noClick is
            // what the tests check after these tools.
            s.goggles.click = s.duck.click = s.ui.click = s.manager;
        });
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Bath);
        Harness.Run(2f);
        return s;
    }

    [Fact]
    public void TheBathDressesItsCharacterPutsThePropsOnItsHeadStartsDryAndDirtyAndGivesTheDressedOneBack()
    {
        using Harness game = new Harness();
        game.Start();
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();
        GameCharacterController main = dress.CreateMainCharacter(true);
        GameData data = Harness.Get<GameData>();
        // Record and Count are attached before Enter, so they see the requests, scene start and
        // mood flag that loading the level brings.
        List<TallenorAssetData> asked = Harness.Record(Harness.Get<RequestClothAssetBundleSignal>());
        Func<int> started = Harness.Count(data.sceneStartSignal);
        List<bool> mood = Harness.Record(data.EnableMoodAutoReduceSignal);
        Bath bath = Enter();

        GameCharacterController baby = dress.mCurCharacterController;
        Assert.Equal("bathCharacter", baby.selfCharacterName);
        Assert.True(baby.IsAllClothReady);
        // The requested cloth asset ids match, in order, the design dress list of the current
        // role.
        Assert.Equal(data.GameDesignDressInfos(data.curRole), asked.Select(c => c.targetAssetId));
        Assert.False(main.gameObject.activeSelf);
        Assert.Equal(new[] { "Leaf(Clone)", "Foam(Clone)", "Hit(Clone)" }, GameObject.Find("Bip001 Head").transform.Cast<Transform>().Select(t => t.name));
        Assert.Equal(0f, bath.traces.getWaterAlpha());
        Assert.Equal(1f, bath.traces.getTracesAlpha());
        Assert.Equal(1, started());
        Assert.Equal(new[] { true }, mood);
        Assert.Null(GameObject.Find("bottom"));
        Assert.False(Input.multiTouchEnabled);

        // Loading Map makes the main character current and active again, and turns multi-touch
        // back on.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.Same(main, dress.mCurCharacterController);
        Assert.True(main.gameObject.activeSelf);
        Assert.True(Input.multiTouchEnabled);
    }

    [Fact]
    public void AFoamBottleShowsEachFoamItTouchesAndWhenAllShowTheDirtGoes()
    {
        using Harness game = new Harness();
        game.Start();
        Bath bath = Enter();
        BathroomFoamControl[] foams = Object.FindObjectsOfType<BathroomFoamControl>();
        Transform slot = bath.bottles.transform.parent;

        // A press draws anew each time: the third press needs the pool refilled a second time.
        foreach (BathroomFoamControl foam in foams)
        {
            Drop(bath.bottles, foam.transform.position);
            Assert.False(foam.isHide());
        }
        // With both foams shown, the character's Pao flag is on and bubble plays, but the traces
        // alpha is still 1.
        Assert.True(bath.Character.GetBool("Pao"));
        Assert.True(GameObject.Find("bubble").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(1f, bath.traces.getTracesAlpha());
        Harness.Run(0.6f);
        // After 0.6 another drop on the first foam ends the dirt: the traces alpha falls from 1 to
        // 0, and the bottle finishes back in its slot with the tick and stars.
        Drop(bath.bottles, foams[0].transform.position);

        Assert.Equal(0f, bath.traces.getTracesAlpha());
        Assert.True(bath.bottles.Finished());
        Assert.Same(slot, bath.bottles.transform.parent);
        Assert.Equal(Vector3.one, Done(bath.bottles));
        Assert.NotNull(slot.Find("Stars(Clone)"));
        Assert.True(Harness.Plays(bath.Character, "common_smile02"));
        Assert.False(bath.Character.GetBool("Pao"));
    }

    [Fact]
    public void TheBrushTakesOneTouchedPieceEachHalfSecondAndIsFinishedAfterFour()
    {
        using Harness game = new Harness();
        game.Start();
        Bath bath = Enter();
        Func<int> left = () => Object.FindObjectsOfType<GameItemIDColliderObject>().Count(i => i.m_GameItemID == GameItemID.Bath_Sponge);
        Vector3 head = Position("Bip001 Head");

        // The first drop takes one of the four pieces at once, leaving 3, and a second drag frame
        // right after takes none.
        Drop(bath.brush, head);
        Assert.Equal(3, left());
        bath.brush.OnDrag(At(head));
        Assert.Equal(3, left());
        // Each pass waits 0.55, just over half a second, then drags once. As i goes 2, 1, 0, the
        // count falls 3 to 2 to 1 to 0, and the tick shows only after the last.
        for (int i = 2; i >= 0; i--)
        {
            Assert.Equal(Vector3.zero, Done(bath.brush));
            Harness.Run(0.55f);
            // The last two are taken on new presses, each drawing from the pool again.
            if (i < 2)
            {
                bath.brush.OnPointerUp(At(head));
                bath.brush.OnPointerDown(At(head));
            }
            bath.brush.OnDrag(At(head));
            Assert.Equal(i, left());
        }
        Assert.Equal(Vector3.one, Done(bath.brush));
        Assert.True(bath.Character.GetBool("Change"));
        Assert.True(Harness.Plays(bath.Character, "common_smile02"));
    }

    [Fact]
    public void TheShowerHeadFillsTheWaterAndThenTheDivingEquipmentWipesItWhileOverTheBody()
    {
        using Harness game = new Harness();
        game.Start();
        Bath bath = Enter();
        Vector3 body = Position("Body");

        // Dropped away from the body, so the water stays at 0.
        Drop(bath.shower, new Vector3(0, -4, 0));
        Assert.Equal(0f, bath.traces.getWaterAlpha());
        // Drags over the body, up to 200 frames, until Finished turns true; by then the water
        // alpha is 1.
        for (int i = 0; i < 200 && !bath.shower.Finished(); i++) bath.shower.OnDrag(At(body));
        Assert.True(bath.shower.Finished());
        Assert.Equal(1f, bath.traces.getWaterAlpha());
        Assert.Equal(Vector3.one, Done(bath.shower));

        Drop(bath.wiper, body);
        // 49 frames over the body and one away from it bring the water to 0.5, within three
        // decimals.
        for (int i = 0; i < 49; i++) bath.wiper.OnDrag(At(body));
        bath.wiper.OnDrag(At(new Vector3(0, -4, 0)));
        Assert.Equal(0.5f, bath.traces.getWaterAlpha(), 3);
        // Let go twice with water left, a little the second time: the third press wipes it off.
        bath.wiper.OnPointerUp(At(body));
        Drop(bath.wiper, body);
        // Drags until the water is below 0.1, at most 45 frames. After the release the tick is
        // still at zero.
        for (int i = 0; i < 45 && bath.traces.getWaterAlpha() >= 0.1f; i++) bath.wiper.OnDrag(At(body));
        bath.wiper.OnPointerUp(At(body));
        Assert.Equal(Vector3.zero, Done(bath.wiper));
        // The third press over the body takes the water to 0 and shows the tick.
        Drop(bath.wiper, body);
        Assert.Equal(0f, bath.traces.getWaterAlpha());
        Assert.Equal(Vector3.one, Done(bath.wiper));
        Assert.True(Harness.Plays(bath.Character, "common_smile02"));
    }

    [Fact]
    public void TheDuckDroppedOnItsTargetPlaysComesBackAndIsFinished()
    {
        using Harness game = new Harness();
        game.Start();
        Bath bath = Enter();
        Transform slot = bath.duck.transform.parent;

        Drop(bath.duck, Position("DuckTarget"));
        // Right after the drop noClick is false. After 4.1 the duck is back in its slot, ticked,
        // and noClick is true again.
        Assert.False(bath.manager.noClick);
        Assert.True(Harness.Plays(bath.Character, "Duck"));
        Assert.True(Harness.Plays(bath.duck.mDuckAinmator, "Duck"));
        Harness.Run(4.1f);
        Assert.Same(slot, bath.duck.transform.parent);
        Assert.Equal(Vector3.one, Done(bath.duck));
        Assert.True(bath.manager.noClick);
    }

    [Fact]
    public void TheGogglesDroppedOnTheirTargetPlayTheDiveAndAreFinished()
    {
        using Harness game = new Harness();
        game.Start();
        Bath bath = Enter();
        List<bool> mood = Harness.Record(Harness.Get<GameData>().EnableMoodAutoReduceSignal);
        // A press and release with no drop records false, then true, on the mood signal.
        bath.goggles.OnPointerDown(At(Vector3.zero));
        bath.goggles.OnPointerUp(At(Vector3.zero));
        Assert.Equal(new[] { false, true }, mood);

        Drop(bath.goggles, Position("GoggleTarget"));
        // A further drag frame over the target starts no second dive.
        bath.goggles.OnDrag(At(Position("GoggleTarget")));
        Assert.False(bath.goggles.GetComponent<Image>().enabled);
        Assert.False(bath.goggles.hand.activeSelf);
        Assert.False(bath.manager.noClick);
        // 0.1 after the drop the dive plays on the character, its Three flag is on, and the
        // separate bathroom@dive animator plays dive.
        Harness.Run(0.1f);
        Assert.True(Harness.Plays(bath.Character, "bathroom_dive"));
        Assert.True(bath.Character.GetBool("Three"));
        Assert.True(Harness.Plays(GameObject.Find("bathroom@dive").GetComponent<Animator>(), "dive"));
        // After 7 more, the slot holds exactly one Stars clone and the background mask sits at x
        // -65.
        Harness.Run(7f);
        Assert.Single(bath.goggles.transform.parent.Cast<Transform>(), t => t.name == "Stars(Clone)");
        Assert.Equal(-65f, bath.goggles.bg.transform.localPosition.x, 3);
        Assert.True(bath.manager.noClick);
    }

    [Fact]
    public void ARefusedToolReturnsAndTheRefuseReactionBringsTheSplashesAndTheHand()
    {
        using Harness game = new Harness();
        game.Start();
        for (int i = 1; i <= 4; i++)
        {
            // Prefabs image1 to image4 each hold an Image with an 8x8 sprite; these make up the
            // four splashes that later fill Waters.
            GameObject splash = Harness.Prefab("image" + i);
            Harness.Make("Image", splash.transform, typeof(Image)).GetComponent<Image>().sprite = Sprite.Create(new Texture2D(8, 8, TextureFormat.ARGB32, false), new Rect(0, 0, 8, 8), Vector2.zero);
        }
        Bath bath = Enter(refuse: true);
        List<string> refused = Harness.Record(Harness.Get<GameData>().playRefuseAni);
        BathroomFoamControl foam = Object.FindObjectOfType<BathroomFoamControl>();

        // A drop and one more drag frame on a foam give exactly one refuse call. The foam stays
        // hidden, the bottle returns to local zero, and noClick is false.
        Drop(bath.bottles, foam.transform.position);
        bath.bottles.OnDrag(At(foam.transform.position));
        Assert.Equal(new[] { "refuse" }, refused);
        Assert.True(foam.isHide());
        Assert.Equal(Vector3.zero, bath.bottles.transform.localPosition);
        Assert.True(Harness.Plays(bath.Character, "refuse"));
        Assert.False(bath.manager.noClick);
        Harness.Run(0.2f);
        // 0.2 later the right-hand UI sits at x 70.
        Assert.Equal(70f, bath.ui.UIRight.transform.localPosition.x, 3);

        // After 7 more, the four splashes are in Waters at full scale, the shua image and hand are
        // on with the hand at x -74, and noClick is true.
        Harness.Run(7f);
        Transform waters = GameObject.Find("Waters").transform;
        Assert.Equal(4, waters.childCount);
        Assert.All(waters.Cast<Transform>(), t => Assert.Equal(Vector3.one, t.localScale));
        Assert.True(bath.ui.shua.enabled);
        Assert.True(bath.ui.UIHand.transform.Find("Image").gameObject.activeSelf);
        Assert.Equal(-74f, bath.ui.UIHand.transform.localPosition.x, 3);
        Assert.True(bath.manager.noClick);

        // The next refusal's splashes take the place of the last ones.
        Drop(bath.bottles, foam.transform.position);
        Harness.Run(7f);
        Assert.Equal(4, waters.childCount);
    }

    [Fact]
    public void TheChecklistOpensWithATickForEachFinishedToolAndItsCloseButtonClosesIt()
    {
        using Harness game = new Harness();
        game.Start();
        // The checklist popup prefab gets an AllOK child holding OK1 to OK5, so its ticks can be
        // read in order.
        Transform list = Harness.Make("AllOK", Harness.Prefab("Bathroom_Checklist", typeof(BathroomChecklistManager)).transform).transform;
        for (int i = 1; i <= 5; i++) Harness.Make("OK" + i, list);
        Bath bath = Enter();
        // Only the duck is finished, so only the fifth tick is active when the list opens.
        Drop(bath.duck, Position("DuckTarget"));
        Harness.Run(4.1f);

        bath.checklist.OnPointerDown(At(Vector3.zero));
        Transform popup = Harness.Popup("Bathroom_Checklist");
        Assert.Equal(new[] { false, false, false, false, true }, popup.Find("AllOK").Cast<Transform>().Select(t => t.gameObject.activeSelf));
        popup.GetComponent<BathroomChecklistManager>().closeChecklist();
        // 0.6 after closing, the popup is gone.
        Harness.Run(0.6f);
        Assert.Null(Harness.Popup("Bathroom_Checklist"));

        // Dispatching Clinic_Checklist on the common-name button signal opens the list again.
        Harness.Get<GameCommonNameButtonSignal>().Dispatch("Clinic_Checklist");
        Assert.NotNull(Harness.Popup("Bathroom_Checklist"));
    }

    [Fact]
    public void TheIdleValueChangesTheThinkBubbleComesAndGoesAnUnlockedHeadTapPlaysAndAllFiveToolsAreCelebrated()
    {
        using Harness game = new Harness();
        game.Start();
        Bath bath = Enter();
        List<Vector3[]> tips = new List<Vector3[]>();
        Harness.Get<GameData>().showFeedTipHandSignal.AddListener((id, loop, path) => tips.Add(path));
        Animator character = bath.Character;
        // bathroom_standby is started from time 0. After 2.1 the Value float has changed, spray is
        // playing and the think bubble is shown at scale one with a sprite.
        character.Play("bathroom_standby", 0, 0);
        float value = character.GetFloat("Value");
        Harness.Run(2.1f);
        Assert.NotEqual(value, character.GetFloat("Value"));
        Assert.True(GameObject.Find("spray").GetComponent<ParticleSystem>().isPlaying);
        Transform bubble = GameObject.Find("ThinkBubble").transform;
        Assert.Equal(Vector3.one, bubble.localScale);
        Assert.NotNull(bubble.GetComponentInChildren<Image>().sprite);
        // After 5 more, the bubble is back at scale zero.
        Harness.Run(5f);
        Assert.Equal(Vector3.zero, bubble.localScale);

        Input.mousePosition = Camera.main.WorldToScreenPoint(Position("Bip001 Head"));
        // A tap is a mouse press and release at the head's screen point, with Run(0.05f) after
        // each. It plays common_tap_head only after the Bath product is owned.
        System.Action tap = () => { Input.SetMouseButton(0, true); Harness.Run(0.05f); Input.SetMouseButton(0, false); Harness.Run(0.05f); };
        tap();
        Assert.False(Harness.Plays(character, "common_tap_head"));
        Harness.Own(GameProductId.Bath);
        tap();
        Assert.True(Harness.Plays(character, "common_tap_head"));

        // Setting the five ticks to one, without the goggles, leads after 1.7 to these results:
        // the diving panel at x 180, one tip-hand path, EX playing and Wan scaled between 1 and
        // 1.1.
        foreach (TallenorUIDragView tool in new TallenorUIDragView[] { bath.brush, bath.bottles, bath.shower, bath.wiper, bath.duck })
            tool.transform.Find("Image_Done").localScale = Vector3.one;
        Harness.Run(1.7f);
        Assert.Equal(180f, bath.goggles.diving.transform.localPosition.x, 3);
        Assert.Single(tips);
        Assert.True(GameObject.Find("EX").GetComponent<ParticleSystem>().isPlaying);
        Assert.InRange(GameObject.Find("Wan").transform.localScale.x, 1f, 1.1f);
    }
}
