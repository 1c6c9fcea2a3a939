/*
 * Drives the Feed scene end to end through a test harness. Each test first registers the prefabs
 * and objects a food game needs, then calls EnterFeed to build and load the scene. It then
 * dispatches signals, gestures or pointer events, advances simulated time with Harness.Run, and
 * checks the hierarchy, animations and recorded signals. Gestures reach the games by being
 * broadcast down GameRoot. UI drags call a drag view's handlers directly, with screen points taken
 * through the UI camera. Signals are recorded or counted only once EnterFeed has returned.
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

public class FeedTests
{
    /// <summary>Starts the game and enters the Feed scene: an event system, the main camera, a UI camera over a
    /// scaled canvas with the dialog parents and tip hands 1 and 3, and the scene's manager; gives the game data.</summary>
    static GameData EnterFeed(Harness game, Action<Transform> build = null)
    {
        // The builder makes the scene's objects, and build runs last so a test can hang its own
        // children under the finished canvas.
        Harness.Scene("Feed", () =>
        {
            Harness.Make("EventSystem", null, typeof(EventSystem));
            // The tag lets Camera.main resolve to this camera.
            Harness.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            GameObject ui = Harness.Make("Camera_UI", null, typeof(Camera));
            // Ui converts world points through this orthographic camera, so pointer positions
            // match where the canvas objects appear on screen.
            ui.GetComponent<Camera>().orthographic = true;
            Transform canvas = Harness.Make("Canvas", ui.transform, typeof(RectTransform), typeof(CanvasScaler)).transform;
            // The dialog parents are set before loading; the first test checks that a food popup
            // ends up under Dialog and its top bar under DialogTop.
            GameFeedSceneManager manager = Harness.Make("SceneManager", null, typeof(GameFeedSceneManager)).GetComponent<GameFeedSceneManager>();
            manager.dialogUIParent = Harness.Make("Dialog", canvas, typeof(RectTransform));
            manager.dialogTopUIParent = Harness.Make("DialogTop", canvas, typeof(RectTransform));
            // Only hands 1 and 3 exist; the tip test watches Hand3's scale to see whether the tip
            // is showing.
            foreach (int i in new[] { 1, 3 }) Harness.Woken<FeedTipHandView>("Hand" + i, canvas, ("selfIndex", i));
            build?.Invoke(canvas);
        });
        // Loading is asked for by signal after Start, and two seconds of simulated time let the
        // scene settle before any test acts.
        game.Start();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Feed);
        Harness.Run(2f);
        return Harness.Get<GameData>();
    }

    /// <summary>
    /// GameObject.Find sees only active objects, so a null here also covers a part that was
    /// destroyed or hidden; tests rely on this to check removal.
    /// </summary>
    static Transform Find(string name) { return GameObject.Find(name)?.transform; }

    /// <summary>
    /// Turns a world point into the screen point given to UI pointer events.
    /// </summary>
    static Vector2 Ui(Vector3 world) { return Find("Camera_UI").GetComponent<Camera>().WorldToScreenPoint(world); }

    /// <summary>Where a world point of the open game's model is on the screen.</summary>
    static Vector2 OnModel(string game, Vector3 world) { return Find(game).GetComponentInChildren<Camera>().WorldToScreenPoint(world); }

    /// <summary>
    /// Broadcast reaches GameRoot and every child, and DontRequireReceiver keeps objects without a
    /// handler from raising an error.
    /// </summary>
    static void Gesture(string message, object gesture) { Find("GameRoot").gameObject.BroadcastMessage(message, gesture, SendMessageOptions.DontRequireReceiver); }

    /// <summary>
    /// Every swipe goes down and starts at the given screen point; the slicing games use that start
    /// point to pick the part that was cut.
    /// </summary>
    static void Swipe(Vector2 from) { Gesture("OnSwipe", new SwipeGesture { Direction = FingerGestures.SwipeDirection.Down, StartPosition = from }); }

    /// <summary>Presses a drag view, drags it to a screen point a frame later and lets it go there.</summary>
    static void DragTo(TallenorUIDragView view, Vector2 screen, bool release = true)
    {
        // The press lands on the view's own position, while begin-drag and drag land on the
        // target, so the drag view moves from its slot to the target.
        view.OnPointerDown(Harness.Pointer(Ui(view.transform.position)));
        view.OnBeginDrag(Harness.Pointer(screen));
        // The pauses give the view a frame to follow the pointer before it is let go.
        Harness.Run(0.05f);
        view.OnDrag(Harness.Pointer(screen));
        Harness.Run(0.1f);
        // Passing release as false leaves the item held over the target, which the milk and
        // clean-screen tests need because they act while the item stays there.
        if (!release) return;
        view.OnEndDrag(Harness.Pointer(screen));
        view.OnPointerUp(Harness.Pointer(screen));
    }

    /// <summary>
    /// The games finish on this named button signal, the same one an OK press would send.
    /// </summary>
    static void Ok() { Harness.Get<GameCommonNameButtonSignal>().Dispatch("Feed_Game_OK"); }

    /// <summary>A prefab at a Resources path, with its root's component T after the others.</summary>
    static T Prefab<T>(string path, params Type[] others) where T : Component
    {
        return Harness.Prefab(path, others.Append(typeof(T)).ToArray()).GetComponent<T>();
    }

    /// <summary>
    /// Finds the top bar item that TopUI names "Item"; only one food game is open at a time, so the
    /// name is unique.
    /// </summary>
    static T Item<T>() { return Find("Item").GetComponent<T>(); }

    static Animation Anim(string name) { return Find(name).GetComponent<Animation>(); }

    /// <summary>Starts that food's game as a dropped food does, and lets it open.</summary>
    static void Open(FeedFoodType food)
    {
        // The Harness.Run second lets both the food popup and its top bar open.
        Harness.Get<GameData>().startFeedGameSignal.Dispatch(food);
        Harness.Run(1f);
    }

    /// <summary>A food game's prefab: its view, the scale parent, the model parent with its camera, the view rect's point.</summary>
    static T Game3D<T>(string food) where T : Component
    {
        // The prefab path is "Kitchen/Feed_Game_" plus the food, the same name the tests later
        // find the opened popup by.
        T view = Prefab<T>("Kitchen/Feed_Game_" + food, typeof(RectTransform));
        GameObject model = Harness.Make("Model", view.transform);
        // OnModel takes the first camera under the popup, and this is the only camera made inside
        // it.
        Harness.Make("ModelCamera", model.transform, typeof(Camera));
        GameObject rect = Harness.Make("ViewRect", view.transform);
        // The one ViewRect object serves both as the view-rect point and as the bottom-left
        // anchor.
        Harness.Set(view, ("scaleParent", Harness.Make("Scale", view.transform)), ("modelParent", model), ("viewRectPointTrans", rect), ("bottomLeftAnchor", rect));
        return view;
    }

    /// <summary>A part of a food model in front of the model camera: a collider and a clip of that length.</summary>
    static Animation Part(string name, Transform parent, float length = 0.1f, float x = 0f)
    {
        GameObject go = Harness.Make(name, parent, typeof(Animation), typeof(BoxCollider));
        go.transform.position = new Vector3(x, 0f, 220f);
        // A collider 20 units on a side lets raycasts from screen points on the part hit it.
        go.GetComponent<BoxCollider>().size = Vector3.one * 20f;
        Animation anim = go.GetComponent<Animation>();
        // The clip length sets how long a test must wait for the part to finish; with Shape at 0.5
        // seconds, the tests wait 0.6 after the cutter.
        anim.clip = new AnimationClip { name = name, length = length };
        return anim;
    }

    /// <summary>The slicing game's model parts: the first and second part, one shape and the fly-in piece.</summary>
    static Animation[] SliceParts(Component view)
    {
        Transform food = Harness.Make("Food", view.transform).transform;
        // Returned in the order First, Second, Shape, Fly. The FlyAway part is set on the view but
        // not returned, and the banana test reaches the shared Food parent through parts[0].
        Animation[] parts = { Part("First", food), Part("Second", food), Part("Shape", food, 0.5f), Part("Fly", food) };
        Harness.Set(view, ("firstPartModelAnim", parts[0]), ("secondPartModelAnim", parts[1]), ("shapeModelAnims", new[] { parts[2] }),
            ("flyIntoAnim", parts[3]), ("shapeFlyAwayAnims", new[] { Part("FlyAway", food) }));
        return parts;
    }

    /// <summary>A food game's top bar prefab: the bar with one item of that type in its slot, and the item's drop point.</summary>
    static T TopUI<T>(string food, params (string, object)[] itemFields) where T : Component
    {
        // The hierarchy built is popup > Back > Bar > Slot > Item, with the Bar as topUIParent;
        // the tip test checks that the Bar slides in.
        FeedFoodTopUIPopupView top = Prefab<FeedFoodTopUIPopupView>("Kitchen/Feed_Game_" + food + "_TopUI", typeof(RectTransform));
        Transform bar = Harness.Make("Bar", Harness.Make("Back", top.transform, typeof(RectTransform), typeof(Image)).transform, typeof(RectTransform)).transform;
        top.scaleParent = Harness.Make("Scale", top.transform);
        top.topUIParent = bar.gameObject;
        // The item gets a RectTransform and Image before T, so T finds them when it is added.
        T item = Harness.Make("Item", Harness.Make("Slot", bar).transform, typeof(RectTransform), typeof(Image), typeof(T)).GetComponent<T>();
        Transform check = Harness.Make("Check", top.transform).transform;
        // Check is the drop point the tests drag items onto, at world (2, 1, 0).
        check.position = new Vector3(2f, 1f, 0f);
        Harness.Set(item, ("checkTrans", check), ("getfreeUI", Harness.Make("Free", item.transform)), ("lockUI", Harness.Make("Lock", item.transform)),
            ("neverLocked", true), ("foodType", Enum.Parse<FeedFoodType>(food)), ("moveParent", top.transform), ("checkLimitLenght", 0.1f));
        // Fields from the caller are set after the defaults, so they win over any default of the
        // same name.
        Harness.Set(item, itemFields);
        return item;
    }

    /// <summary>The ice cream or porridge game: the food under turn and tilt parents, the drag area, a topping in the top bar.</summary>
    static void Bowl(FeedFoodType food)
    {
        // The two bowls differ only in their popup type, model name and the field the model goes
        // into; ice cream uses icecreamModel, porridge foodModel.
        bool ice = food == FeedFoodType.Icecream;
        Component view = ice ? Game3D<FeedIcecreamPopupView>("Icecream") : Game3D<FeedPorridgePopupView>("Porridge");
        Transform turn = Harness.Make("Turn", Harness.Make("Tilt", view.transform).transform).transform;
        // Holding the model under Tilt > Turn lets the turn test add the model's own y angle to
        // its parent's.
        GameObject model = Harness.Make(ice ? "kitchen_icecream_001" : "kitchen_oatmeal_002", turn, typeof(BoxCollider));
        // A 100 by 100 collider 300 units out gives room for several toppings at 20-unit offsets
        // and a miss at 500 units.
        model.transform.position = new Vector3(0f, 50f, 300f);
        model.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 10f);
        Harness.Set(view, ice ? "icecreamModel" : "foodModel", model);
        Harness.Make("DragArea", view.transform, typeof(RectTransform), typeof(FeedDragModelView));
        // The cherry prefab is the one topping, tagged "Tool"; a stuck copy is later found by the
        // "Cherry_" name prefix.
        GameObject cherry = Harness.Prefab("Kitchen/Cherry", typeof(BoxCollider));
        cherry.tag = "Tool";
        FeedMiniGameDragModelView topping = TopUI<FeedMiniGameDragModelView>(food.ToString(),
            ("allDragItemPrefabs", new List<GameObject> { cherry }), ("toSprites", new List<Sprite> { new Sprite() }));
        // The rotate tip sits beside the item in the slot; the turn test checks that it is set to
        // stop after a duration.
        Harness.Set(topping, "rotateTipUI", Harness.Make("RotateTip", topping.transform.parent, typeof(UIAutoRotate)));
    }

    [Fact]
    public void AFoodOnTheBabyIsTakenAndStartsItsGameElsewhereGoesBackAndLockedAsksForAnAdOrTheStore()
    {
        using Harness game = new Harness();
        // Both apple prefabs are registered before loading, so starting the apple game can open
        // them.
        Harness.Prefab("Kitchen/Feed_Game_Apple", typeof(RectTransform));
        Harness.Prefab("Kitchen/Feed_Game_Apple_TopUI", typeof(RectTransform));
        FeedDragButtonView button = null;
        GameObject free = null, locked = null;
        GameData data = EnterFeed(game, canvas =>
        {
            // The mouth at (3, 1, 0) is the button's drop point; a drop far from it, at (-3, -2,
            // 0), is the case that sends the button back.
            Transform mouth = Harness.Make("Mouth", canvas, typeof(RectTransform)).transform;
            mouth.position = new Vector3(3f, 1f, 0f);
            free = Harness.Make("Free", canvas);
            locked = Harness.Make("Lock", canvas);
            button = Harness.Woken<FeedDragButtonView>("Apple", Harness.Make("Slot", canvas, typeof(RectTransform)).transform,
                ("foodType", FeedFoodType.Apple), ("checkTrans", mouth), ("getfreeUI", free),
                ("lockUI", locked), ("moveParent", canvas), ("checkLimitLenght", 0.1f));
        });
        GameMainController main = Harness.Get<GameMainController>();
        List<bool> miniStore = Harness.Record(Harness.Get<GameShowMiniStoreSignal>());
        List<FeedFoodType> started = Harness.Record(data.startFeedGameSignal);
        Func<int> refreshed = Harness.Count(Harness.Get<RequestRefreshButtonRvSignal>());
        Transform slot = Find("Slot");

        // With no ad ready, the button starts locked, and a press only opens the mini store with
        // false and starts no game.
        Assert.True(locked.activeSelf);
        button.OnPointerDown(Harness.Pointer(Ui(slot.position)));
        Assert.Equal(new[] { false }, miniStore);
        Assert.Empty(started);

        ((RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>()).MakeReady(true);
        Assert.True(free.activeSelf);
        button.OnPointerDown(Harness.Pointer(Ui(slot.position)));
        Assert.Equal(1, main.GetFeedFoodNumByType(FeedFoodType.Apple));
        Assert.False(free.activeSelf || locked.activeSelf);

        // A drop away from the mouth puts the button back in its slot at zero local position and
        // starts nothing.
        DragTo(button, Ui(new Vector3(-3f, -2f, 0f)));
        Assert.Same(slot, button.transform.parent);
        Assert.Equal(Vector3.zero, button.transform.localPosition);
        Assert.Empty(started);

        // The refresh count is taken just before the drop so that exactly one refresh request can
        // be tied to feeding.
        int refreshes = refreshed();
        // A drop on the mouth starts the apple game, spends the apple back to 0 and requests one
        // refresh, and the button still returns to its slot.
        DragTo(button, Ui(Find("Mouth").position));
        Assert.Equal(new[] { FeedFoodType.Apple }, started);
        Assert.Equal(0, main.GetFeedFoodNumByType(FeedFoodType.Apple));
        Assert.Equal(refreshes + 1, refreshed());
        Assert.Equal("Dialog", Find("Feed_Game_Apple").parent.name);
        Assert.Equal("DialogTop", Find("Feed_Game_Apple_TopUI").parent.name);
        Assert.Same(slot, button.transform.parent);
    }

    [Fact]
    public void TheKnifeSlicesTheAppleASwipeCutsItACutterShapesItAndOkReportsAppleOrNone()
    {
        using Harness game = new Harness();
        FeedApplePopupView apple = Game3D<FeedApplePopupView>("Apple");
        SliceParts(apple);
        Transform point = Harness.Make("Point", apple.transform).transform;
        // The check point lies 300 units from (30, 172, -124) along z turned 50 degrees about x,
        // and the same 300 is given as pLimitZ.
        point.position = new Vector3(30f, 172f, -124f) + Quaternion.Euler(50f, 0f, 0f) * new Vector3(0f, 0f, 300f);
        // The knife stands at x 40, apart from the food parts at x 0, so a drag that starts on it
        // does not start on the food.
        Harness.Set(apple, ("knifeModel", Part("Knife", apple.transform, x: 40f).gameObject), ("checkPointTrans", point), ("pLimitZ", 300f));
        TopUI<FeedMiniGameDragItemView>("Apple");
        GameData data = EnterFeed(game);
        List<FeedFoodType> over = Harness.Record(data.FeedMiniGameOverSignal);
        Func<int> complete = Harness.Count(data.FeedMiniGameCompleteSignal);
        Open(FeedFoodType.Apple);

        // The knife drag starts on the knife and moves to the check point, and the knife is gone
        // at once.
        Gesture("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Started, Position = OnModel("Feed_Game_Apple", Find("Knife").position) });
        Gesture("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = OnModel("Feed_Game_Apple", Find("Point").position) });
        Assert.Null(Find("Knife"));
        Harness.Run(1.5f);
        // After 1.5 seconds, the first part has played its own clip.
        Assert.Equal("First", Anim("First").lastPlayedClip.name);

        // The swipe starts on the first part; it removes that part and plays the second, but
        // cutting alone does not complete the game.
        Swipe(OnModel("Feed_Game_Apple", Find("First").position));
        Assert.Null(Find("First"));
        Assert.True(Anim("Second").isPlaying);
        Harness.Run(2f);
        Assert.Equal(0, complete());

        // Dropping the cutter item on Check plays the Shape part's 0.5-second clip, and completion
        // is counted once that has run.
        DragTo(Item<FeedMiniGameDragItemView>(), Ui(Find("Check").position));
        Assert.True(Anim("Shape").isPlaying);
        Harness.Run(0.6f);
        Assert.Equal(1, complete());
        Ok();
        Harness.Run(0.1f);
        // OK closes the top bar within a tenth of a second.
        Assert.Null(Find("Feed_Game_Apple_TopUI"));

        // A reopened apple game closed by OK before any step reports None, so the over signal
        // holds Apple and then None.
        Open(FeedFoodType.Apple);
        Ok();
        Assert.Equal(new[] { FeedFoodType.Apple, FeedFoodType.None }, over);
    }

    [Fact]
    public void FourSwipesPeelTheBananaSixSliceItACutterShapesItAndOkReportsBanana()
    {
        using Harness game = new Harness();
        FeedBananaPopupView banana = Game3D<FeedBananaPopupView>("Banana");
        // Third joins the other parts under the Food object that SliceParts made.
        Harness.Set(banana, "thirdPartModelAnim", Part("Third", SliceParts(banana)[0].transform.parent));
        TopUI<FeedMiniGameDragItemView>("Banana");
        GameData data = EnterFeed(game);
        List<FeedFoodType> over = Harness.Record(data.FeedMiniGameOverSignal);
        Open(FeedFoodType.Banana);

        // Each of four swipes on the first part plays the next peel clip, A01 to A04, and a second
        // later that part is gone.
        for (int i = 1; i <= 4; i++)
        {
            Swipe(OnModel("Feed_Game_Banana", Find("First").position));
            Assert.Equal("slice_banana_part+A0" + i, Anim("First").lastPlayedClip.name);
            Harness.Run(0.1f);
        }
        Harness.Run(1f);
        Assert.Null(Find("First"));
        // Six swipes on the third part play B01 to B06, and after 1.5 seconds B07 has played with
        // no further swipe.
        for (int i = 1; i <= 6; i++)
        {
            Swipe(OnModel("Feed_Game_Banana", Find("Third").position));
            Assert.Equal("slice_banana_part+B0" + i, Anim("Third").lastPlayedClip.name);
            Harness.Run(0.1f);
        }
        Harness.Run(1.5f);
        Assert.Equal("slice_banana_part+B07", Anim("Third").lastPlayedClip.name);

        // The cutter removes the sliced part and leaves the Shape part active.
        DragTo(Item<FeedMiniGameDragItemView>(), Ui(Find("Check").position));
        Harness.Run(0.6f);
        Assert.Null(Find("Third"));
        Assert.True(Find("Shape").gameObject.activeSelf);
        Ok();
        Assert.Equal(new[] { FeedFoodType.Banana }, over);
    }

    [Theory]
    [InlineData(FeedFoodType.Icecream)]
    [InlineData(FeedFoodType.Porridge)]
    public void TheBowlTurnsAToppingOnTheFoodSticksElsewhereIsDroppedATapRemovesItAndOkReportsTheFood(FeedFoodType food)
    {
        using Harness game = new Harness();
        Bowl(food);
        GameData data = EnterFeed(game);
        List<FeedFoodType> over = Harness.Record(data.FeedMiniGameOverSignal);
        Open(food);
        bool ice = food == FeedFoodType.Icecream;
        string popup = "Feed_Game_" + food;
        Transform model = Find(ice ? "kitchen_icecream_001" : "kitchen_oatmeal_002");
        // The bowls keep their stuck toppings in different lists of GameData.
        List<GameObject> added = ice ? data.icecreamFirstPartFoods : data.porridgeAddFoods;

        // A drag of 40 units left on the drag area turns the bowl; the turn is read as the model's
        // y angle plus its Turn parent's, which must come to 1 to 90 degrees.
        Find("DragArea").GetComponent<FeedDragModelView>().OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(-40f, 0f) });
        Assert.InRange(model.localEulerAngles.y + model.parent.localEulerAngles.y, 1f, 90f);
        Assert.True(Find("RotateTip").GetComponent<UIAutoRotate>().stopAfterADuration);

        FeedMiniGameDragModelView topping = Item<FeedMiniGameDragModelView>();
        // A topping dropped on the model is counted once and stuck under the model as its first
        // child.
        DragTo(topping, OnModel(popup, model.position));
        Assert.Single(added);
        Transform stuck = model.GetChild(0);
        Assert.StartsWith("Cherry_", stuck.name);

        // A drop 500 units to the side misses the model. The count stays at one, no item is left
        // as the current drag item, and no loose Cherry object remains.
        DragTo(topping, OnModel(popup, model.position + new Vector3(500f, 0f, 0f)));
        Harness.Run(0.1f);
        Assert.Single(added);
        Assert.Null(data.curFeedDragModelItem);
        Assert.Null(Find("Cherry"));

        // Tapping the stuck topping removes it and empties the list.
        Gesture("OnTap", new TapGesture { Position = OnModel(popup, stuck.position) });
        Harness.Run(0.1f);
        Assert.Empty(added);
        // Unity's == reports a destroyed object as null, which Assert.Null would not, since the C#
        // reference itself is still set.
        Assert.True(stuck == null);

        // Two more, the first tapped away: a third takes no name still in use, so tapping it leaves the second.
        Vector3[] spots = { new Vector3(20f, 0f, 0f), new Vector3(-20f, 0f, 0f), new Vector3(0f, 20f, 0f) };
        // Each tap is followed by a tenth of a second so that its removal takes effect before the
        // next step.
        Action<Vector3> tap = at => { Gesture("OnTap", new TapGesture { Position = OnModel(popup, model.position + at) }); Harness.Run(0.1f); };
        DragTo(topping, OnModel(popup, model.position + spots[0]));
        DragTo(topping, OnModel(popup, model.position + spots[1]));
        tap(spots[0]);
        DragTo(topping, OnModel(popup, model.position + spots[2]));
        tap(spots[2]);
        Assert.Single(added);

        Ok();
        Assert.Equal(new[] { food }, over);
    }

    [Fact]
    public void PowderOverTheBottleFillsTheBarAndFullTheBottlePoursAndMilkIsReported()
    {
        using Harness game = new Harness();
        FeedMilkPopupView milk = Game3D<FeedMilkPopupView>("Milk");
        // The bottle sits under a Holder, and the feeder animation is the one checked for its pour
        // clips.
        Harness.Set(milk, ("foodModel", Harness.Make("Bottle", Harness.Make("Holder", milk.transform).transform)),
            ("feederAnim", Harness.Make("Feeder", milk.transform, typeof(Animation)).GetComponent<Animation>()));
        FeedMiniGameDragFeederView powder = TopUI<FeedMiniGameDragFeederView>("Milk");
        // The fill bar hangs under the top bar's root, and the test starts it empty.
        Image fill = Harness.Make("Fill", Harness.Make("FillBar", powder.transform.root).transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        fill.fillAmount = 0f;
        Harness.Set(powder, ("fillAmountImage", fill), ("feederModel", Harness.Make("Powder", powder.transform)));
        GameData data = EnterFeed(game);
        List<FeedFoodType> over = Harness.Record(data.FeedMiniGameOverSignal);
        Open(FeedFoodType.Milk);
        Animation pour = Anim("Feeder");
        // Opening the milk game plays the first pour clip straight away.
        Assert.Equal("milk_pour_milk", pour.lastPlayedClip.name);

        // The powder is held over Check without letting go, so filling goes on while the test
        // waits.
        DragTo(Item<FeedMiniGameDragFeederView>(), Ui(Find("Check").position), false);
        Image bar = Find("Fill").GetComponent<Image>();
        Harness.Run(2f);
        // After 2 seconds, the bar is between 0.4 and 0.6; this fits a fill of about a quarter per
        // second, full near 4 seconds.
        Assert.InRange(bar.fillAmount, 0.4f, 0.6f);
        Assert.Empty(over);
        // By 4.2 seconds, the bar is full, the second pour clip has played, Milk is reported, and
        // both popup and top bar have closed without an OK.
        Harness.Run(2.2f);
        Assert.Equal(1f, bar.fillAmount);
        Assert.Equal("milk_pour_milk0", pour.lastPlayedClip.name);
        Assert.Equal(new[] { FeedFoodType.Milk }, over);
        Assert.Null(Find("Feed_Game_Milk"));
        Assert.Null(Find("Feed_Game_Milk_TopUI"));
    }

    [Fact]
    public void TheTopBarSlidesInAndStartsTheItemUseWhoseTipShowsAtOnceTheFirstTimeLaterAfterIdling()
    {
        using Harness game = new Harness();
        Bowl(FeedFoodType.Porridge);
        GameData data = EnterFeed(game);
        Func<int> useStarted = Harness.Count(data.feedStartUseItemSignal);
        Transform hand = Find("Hand3");
        // The game is started by signal here and not through Open, so the bar can be seen at the
        // start of its slide.
        data.startFeedGameSignal.Dispatch(FeedFoodType.Porridge);
        Harness.Run(0.1f);
        // At 0.1 seconds, the Bar is still at x 300; at 1.1 seconds, it has reached 15, item use
        // has started once and Hand3 is shown at full scale.
        Assert.Equal(300f, Find("Bar").localPosition.x);
        Harness.Run(1f);
        Assert.Equal(15f, Find("Bar").localPosition.x, 2);
        Assert.Equal(1, useStarted());
        Assert.Equal(Vector3.one, hand.localScale);

        FeedMiniGameDragModelView topping = Item<FeedMiniGameDragModelView>();
        // Any press and release of the item hides the tip hand.
        topping.OnPointerDown(Harness.Pointer(Ui(topping.transform.position)));
        topping.OnPointerUp(Harness.Pointer(Ui(topping.transform.position)));
        Assert.Equal(Vector3.zero, hand.localScale);
        Ok();
        Harness.Run(0.1f);
        // On a second start, the hand stays hidden after 2 seconds and shows again only after 4.5
        // more seconds without use.
        data.startFeedGameSignal.Dispatch(FeedFoodType.Porridge);
        Harness.Run(2f);
        Assert.Equal(2, useStarted());
        Assert.Equal(Vector3.zero, hand.localScale);
        Harness.Run(4.5f);
        Assert.Equal(Vector3.one, hand.localScale);
    }

    [Fact]
    public void TheScreenBreakCracksAndClosesAndTheClothErasesThreeSplatsBeforeTheCleanScreenCloses()
    {
        using Harness game = new Harness();
        FeedBreakScreenPopupVoew broken = Prefab<FeedBreakScreenPopupVoew>("Kitchen/Feed_BreakScreen_Popup");
        // The crack's clip is 0.5 seconds long, and its Piece image is the one whose fade is
        // checked.
        broken.effectAnim = Part("Crack", broken.transform, 0.5f);
        Harness.Make("Piece", broken.effectAnim.transform, typeof(RectTransform), typeof(Image));
        FeedCleanScreenFoodPopupView clean = Prefab<FeedCleanScreenFoodPopupView>("Kitchen/Feed_CleanScreen_Popup", typeof(Camera));
        clean.GetComponent<Camera>().orthographic = true;
        // Three RawImage splats are the cleaning targets; the same list goes to the cloth as the
        // images it checks.
        clean.allFoodImages = Enumerable.Range(0, 3).Select(i => Harness.Make("Splat" + i, clean.transform, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>()).ToList();
        clean.allLeftPos = new List<Vector3> { new Vector3(-300f, 0f, 0f) };
        clean.allRightPos = new List<Vector3> { new Vector3(300f, 0f, 0f) };
        clean.toolParent = Harness.Make("ToolSlot", clean.transform);
        FeedCleanScreenToolView cloth = Harness.Make("Cloth", clean.toolParent.transform, typeof(FeedCleanScreenToolView)).GetComponent<FeedCleanScreenToolView>();
        Harness.Set(cloth, ("allCheckRawIamges", clean.allFoodImages), ("triggerTrans", Harness.Make("Tip", cloth.transform).transform), ("moveParent", clean.transform));
        // A 20 by 20 all-white texture, 400 pixels, is registered under both resource names so
        // each splat has a texture to erase.
        Texture2D splat = new Texture2D(20, 20, TextureFormat.ARGB32, false);
        splat.SetPixels(Enumerable.Repeat(Color.white, 400).ToArray());
        EngineLoop.RegisterResource("milk_01", splat);
        EngineLoop.RegisterResource("milk_02", splat);
        EnterFeed(game);
        IModalityManager modality = Harness.Get<IModalityManager>();
        int closed = 0;

        // Each close of a popup raises closed, which lets the test count popups that have fully
        // closed.
        modality.Add(new AppModalHandle("Kitchen/Feed_BreakScreen_Popup", IModalMaskType.NonMasked), true, false).CloseCompleteEvent += h => closed++;
        Harness.Run(0.1f);
        Image piece = Find("Piece").GetComponent<Image>();
        Assert.True(Anim("Crack").isPlaying);
        // The crack starts playing together with that sound on the main layer.
        Assert.Contains("5.06", Harness.Get<SoundManager>().Played(SoundLayer.Main));
        // After 2.1 seconds, the break screen is still open; by 3.1 seconds, the piece has faded
        // to nearly clear and the screen has closed once.
        Harness.Run(2f);
        Assert.Equal(0, closed);
        Harness.Run(1f);
        Assert.InRange(piece.color.a, 0f, 0.05f);
        Assert.Equal(1, closed);

        // As the bedroom opens the clean screen: the popup, then the food whose splats it shows.
        modality.Add(new AppModalHandle("Kitchen/Feed_CleanScreen_Popup", IModalMaskType.NonMasked), true, false).CloseCompleteEvent += h => closed++;
        // Milk is the food given, which matches the two milk textures registered above.
        Harness.Get<GameData>().initCleanScreenFoodSignal.Dispatch(FeedFoodType.Milk);
        Harness.Run(0.5f);
        FeedCleanScreenToolView tool = Find("Cloth").GetComponent<FeedCleanScreenToolView>();
        RawImage[] splats = Enumerable.Range(0, 3).Select(i => Find("Splat" + i).GetComponent<RawImage>()).ToArray();
        // A single press and begin-drag are followed by one drag frame per splat.
        tool.OnPointerDown(Harness.Pointer(Ui(tool.transform.position)));
        tool.OnBeginDrag(Harness.Pointer(Ui(splats[0].transform.position)));
        for (int i = 0; i < 3; i++)
        {
            // The screen stays open while any splat is left.
            Assert.Equal(1, closed);
            tool.OnDrag(Harness.Pointer(Ui(splats[i].transform.position)));
            // The drag over a splat clears every pixel of its texture, alpha 0.
            Assert.All(((Texture2D)splats[i].texture).GetPixels32(), p => Assert.Equal(0, p.a));
        }
        // Half a second after the third splat is cleared, the clean screen has closed.
        Harness.Run(0.5f);
        Assert.Equal(2, closed);

        // Played again with four splats, all under the cloth: one drag frame clears them all and the screen closes.
        clean.allFoodImages.Add(Harness.Make("Splat3", clean.transform, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>());
        modality.Add(new AppModalHandle("Kitchen/Feed_CleanScreen_Popup", IModalMaskType.NonMasked), true, false).CloseCompleteEvent += h => closed++;
        Harness.Get<GameData>().initCleanScreenFoodSignal.Dispatch(FeedFoodType.Milk);
        Harness.Run(0.5f);
        // The cloth is held over Splat3 and not let go; closing still follows half a second later.
        DragTo(Find("Cloth").GetComponent<FeedCleanScreenToolView>(), Ui(Find("Splat3").position), false);
        Harness.Run(0.5f);
        Assert.Equal(3, closed);
    }

    [Fact]
    public void TheLollipopDraggedThroughThePathIsEatenAndStrayingOrLettingGoEarlyResetsIt()
    {
        using Harness game = new Harness();
        LollipopGameManager manager = Prefab<LollipopGameManager>("Commons/Game_Lollipop_Popup", typeof(RectTransform), typeof(Camera));
        manager.GetComponent<Camera>().orthographic = true;
        Transform path = Harness.Make("Path", manager.transform).transform;
        // Three path points sit one unit apart in local x under a single path parent.
        for (int i = 0; i < 3; i++) Harness.Make("P" + i, path).transform.localPosition = new Vector3(i, 0f, 0f);
        manager.allPointParents = new List<Transform> { path };
        manager.lollipopModelPrefab = Harness.Prefab("Lollipop");
        LollipopDragUIView handle = Harness.Make("Handle", Harness.Make("HandleSlot", manager.transform).transform, typeof(LollipopDragUIView)).GetComponent<LollipopDragUIView>();
        handle.triggerPointTrans = Harness.Make("Trigger", handle.transform).transform;
        Harness.Set(handle, "moveParent", manager.transform);
        // The eaten lollipop's 0.5-second clip sets when success is reported: not after 0.2
        // seconds, but by 0.8.
        Prefab<Animation>("kitchen@lollipop").clip = new AnimationClip { length = 0.5f };
        GameData data = EnterFeed(game);
        Transform baby = Harness.Get<GamePlayerDressController>().CreateNewCharacterTrans("baby", DressPersonType.tallenor).transform;
        // The baby gets bare bones by these names before the game starts.
        foreach (string bone in new[] { "Bone001", "Bone001(mirrored)", "Neck" }) Harness.Make(bone, baby);
        Harness.Make("Bip001 Head", baby.Find("Neck"));
        List<string> anims = Harness.Record(data.playAnimSignal);
        Func<int> succeeded = Harness.Count(data.lollipopDragSuccessSignal);
        data.startLollipopGameSignal.Dispatch();
        Harness.Run(1f);
        // The handle is looked up again once the game has opened, since the live one belongs to
        // the opened popup.
        handle = Find("Handle").GetComponent<LollipopDragUIView>();
        Transform slot = handle.transform.parent;
        Transform[] points = data.lollipopPathPoints.ToArray();
        Action<Vector3> drag = world => handle.OnDrag(Harness.Pointer(Ui(world)));

        // Reaching the first point shrinks it to zero scale and plays that one-shot on the handle.
        handle.OnBeginDrag(Harness.Pointer(Ui(handle.transform.position)));
        drag(points[0].position);
        Harness.Run(0.05f);
        Assert.Equal(Vector3.zero, points[0].localScale);
        Assert.Equal("1.16", handle.GetComponent<AudioSource>().lastOneShot.name);
        // Letting go early sets the point back to full scale and returns the handle to its slot.
        handle.OnEndDrag(Harness.Pointer(Ui(points[0].position)));
        Assert.Equal(Vector3.one, points[0].localScale);
        Assert.Same(slot, handle.transform.parent);

        handle.OnBeginDrag(Harness.Pointer(Ui(handle.transform.position)));
        drag(points[0].position);
        // Moving 3 units off the path after the first point resets it in the same way and plays no
        // animation.
        drag(points[0].position + new Vector3(0f, 3f, 0f));
        Assert.Equal(Vector3.one, points[0].localScale);
        Assert.Same(slot, handle.transform.parent);
        Assert.Empty(anims);

        handle.OnBeginDrag(Harness.Pointer(Ui(handle.transform.position)));
        // Passing every point in order plays the eating animation once.
        foreach (Transform point in points) drag(point.position);
        Assert.Equal(new[] { "EatLolipop" }, anims);
        Harness.Run(0.2f);
        Assert.True(Find("kitchen@lollipop(Clone)").GetComponent<Animation>().isPlaying);
        Assert.Equal(0, succeeded());
        Harness.Run(0.6f);
        Assert.Equal(1, succeeded());
        // After success, the lollipop popup and the lollipop model have both gone.
        Assert.Null(Harness.Popup("Game_Lollipop_Popup"));
        Assert.Null(Find("kitchen@lollipop(Clone)"));
    }
}
