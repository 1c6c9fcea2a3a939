/*
 * Drives the Clinic scene end to end. Enter builds the scene's object tree in code under
 * Harness.Scene, grants the Doctor product, loads the Clinic level, waits two seconds and then
 * records each tool reported finished. A Clinic instance holds the references that the helpers and
 * tests share. The helpers place UI objects under a canvas scaled to a hundredth, place wounds and
 * thorns in the main camera's world, and convert points between the two cameras. They also send
 * the pointer calls of a press and drag. Each test drags a tool onto its target, runs time, and
 * checks animator states, UI transforms, popups, sounds and the finished list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ClinicTests
{
    /// <summary>What the Clinic scene holds that the tests reach, and the tools reported done.</summary>
    class Clinic
    {
        public ClinicThermometerView thermometer;
        public ClinicSprayView spray;
        public ClinicClampView clamp;
        public ClinicEchometerView echometer;
        public ClinicInjectionView injection;
        public ClinicMedicineView medicine;
        public ClinicXrayView xray;
        public Camera ui, main;
        public Transform canvas;
        /// <summary>
        /// Recorded only after the scene has loaded, so any report made while the scene is loading
        /// is not counted.
        /// </summary>
        public List<ClinicToolType> finished;
        /// <summary>
        /// Every object made by Ui, Tool or OnBody, keyed by name; a repeated name replaces the
        /// earlier entry.
        /// </summary>
        public readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
        public GameObject this[string name] { get { return objects[name]; } }
        public Vector3 Pos(string name) { return objects[name].transform.position; }
        /// <summary>
        /// Looks up the current character on each call, so it follows whichever character the dress
        /// controller holds as current.
        /// </summary>
        public Animator Character { get { return Harness.Get<GamePlayerDressController>().mCurCharacterController.GetComponent<Animator>(); } }
        public bool Plays(string state) { return Harness.Plays(Character, state); }
    }

    /// <summary>A UI object with an image under the canvas (pixels: the canvas is scaled to a hundredth).</summary>
    static GameObject Ui(Clinic s, string name, float x = 0, float y = 0)
    {
        // The canvas sits at the UI camera's origin with scale 0.01, so a local position of (200,
        // 100) puts the object at (2, 1) in the UI camera's world.
        GameObject go = Harness.Make(name, s.canvas, typeof(RectTransform), typeof(Image));
        go.transform.localPosition = new Vector3(x, y, 0);
        return s.objects[name] = go;
    }

    /// <summary>
    /// A tool in its slot; each of its parts is a UI object named "Tool.part", handed to the field of
    /// that name as the object, its transform or its component of the field's type.
    /// </summary>
    static T Tool<T>(Clinic s, string name, string parts, params (string, object)[] fields) where T : TallenorUIDragView
    {
        // The slot sits at (-300, -300) pixels, and the tool is made as its child; the thermometer
        // test checks that a finished tool comes back under this slot.
        T tool = Harness.Make(name, Ui(s, name + "Slot", -300, -300).transform, typeof(RectTransform), typeof(Image)).AddComponent<T>();
        s.objects[name] = tool.gameObject;
        // Private fields are set by name through Harness.Set, because the tool views keep them
        // non-public.
        Harness.Set(tool, "moveParent", s["Top"].transform);
        Harness.Set(tool, "checkLimitLenght", 0.25f);
        foreach (string part in parts.Split(' '))
        {
            GameObject go = Ui(s, name + "." + part);
            // Looks up the field named by the part, public or not; if no field has that name,
            // GetField returns null and FieldType throws.
            Type type = typeof(T).GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FieldType;
            // A GameObject field gets the object and a Transform field gets its transform. Any
            // other type gets the object's existing component of that type, or a new one. For
            // example, fillImage of type Image receives the Image that Ui already added.
            Harness.Set(tool, part, type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type));
        }
        // Extra fields are set after the parts, so they can also overwrite a part.
        foreach ((string field, object value) in fields) Harness.Set(tool, field, value);
        return tool;
    }

    /// <summary>Wounds or thorns on the baby, in the main camera's world.</summary>
    static List<Transform> OnBody(Clinic s, string name, params float[] xy)
    {
        // Takes the values in x, y pairs: (11, 1, 9, -1) gives Wound0 at (11, 1) and Wound1 at (9,
        // -1), near the main camera at x 10. An odd last value is dropped by the integer division.
        return Enumerable.Range(0, xy.Length / 2).Select(i =>
        {
            GameObject go = Harness.Make(name + i, s.main.transform.parent, typeof(MeshRenderer));
            go.transform.position = new Vector3(xy[2 * i], xy[2 * i + 1], 0);
            return s.objects[name + i] = go;
        }).Select(go => go.transform).ToList();
    }

    /// <summary>Where a point of the baby shows on the UI camera's plane.</summary>
    static Vector3 OnUi(Clinic s, string body)
    {
        // Goes from the main camera's world to the screen and back out through the UI camera, then
        // drops z so that the point lies in the canvas plane.
        Vector3 p = s.ui.ScreenToWorldPoint(s.main.WorldToScreenPoint(s.Pos(body)));
        return new Vector3(p.x, p.y, 0);
    }

    static PointerEventData At(Camera camera, Vector3 world)
    {
        return Harness.Pointer(camera.WorldToScreenPoint(world));
    }

    /// <summary>Presses the tool and drags it to that point.</summary>
    static void Drag(TallenorUIDragView tool, Camera camera, Vector3 world)
    {
        // Sends press, begin-drag and one drag, in the order an event system would.
        tool.OnPointerDown(At(camera, world));
        tool.OnBeginDrag(At(camera, world));
        tool.OnDrag(At(camera, world));
    }

    /// <summary>Holds the dragged tool at that point frame after frame, while the event system sends drags.</summary>
    static void Hold(Clinic s, TallenorUIDragView tool, Vector3 world, float seconds)
    {
        // Stops early once EventSystem.current is gone, for example after the scene unloads. Each
        // pass runs one frame and then repeats the drag at the same point.
        for (float t = 0; t < seconds && EventSystem.current != null; t += EngineLoop.FrameTime)
        {
            Harness.Run(EngineLoop.FrameTime);
            tool.OnDrag(At(s.ui, world));
        }
    }

    /// <summary>Owns the clinic and enters its scene, built as the scene file holds it.</summary>
    static Clinic Enter()
    {
        Clinic s = new Clinic();
        Harness.Scene("Clinic", () =>
        {
            // The root stays inactive while it is filled, so no component awakens before its
            // fields are set; it is activated at the end of the builder.
            GameObject root = new GameObject("ClinicScene");
            root.SetActive(false);
            Harness.Make("EventSystem", root.transform, typeof(EventSystem));
            s.main = Harness.Make("Main Camera", root.transform, typeof(Camera)).GetComponent<Camera>();
            s.main.gameObject.tag = "MainCamera";
            // With both cameras orthographic, screen and world conversions are linear. The main
            // camera at x 10 centres the wounds and thorns placed around x 10.
            s.main.transform.position = new Vector3(10, 0, -10);
            s.ui = Harness.Make("Camera_UI", root.transform, typeof(Camera)).GetComponent<Camera>();
            s.main.orthographic = s.ui.orthographic = true;
            s.canvas = Harness.Make("Canvas_UI", s.ui.transform, typeof(RectTransform)).transform;
            s.canvas.localScale = Vector3.one * 0.01f;
            foreach (string name in new[] { "Top", "ToolsUI", "HideUI", "NextButton", "Mask", "Checklist", "ThinkBubble" }) Ui(s, name);
            // These buttons are reached by object name, and Click finds them under these exact
            // names.
            foreach (string name in new[] { "clinic_arraw_up", "clinic_arraw_down", "Clinic_Checklist", "feed_hit_head" })
                Ui(s, name).AddComponent<GameCommonNameButtonView>();
            s["Mask"].AddComponent<Mask>();
            // A half-second clip, so the checklist animation is still playing when it is checked
            // right after a report.
            s["Checklist"].AddComponent<Animation>().clip = new AnimationClip { length = 0.5f };
            // BubbleIcon reads the sprite of the Image at Cloud/Icon.
            Harness.Make("Icon", Harness.Make("Cloud", s["ThinkBubble"].transform).transform, typeof(Image));

            s.thermometer = Tool<ClinicThermometerView>(s, "Thermometer", "fillImage metalUI shadowImage tipImage", ("checkTrans", Ui(s, "Target", 200, 100).transform));
            // The spray gets the list of two body wounds plus one tip image per wound.
            s.spray = Tool<ClinicSprayView>(s, "Spray", "sprayParticle", ("checkTrans", OnBody(s, "Wound", 11, 1, 9, -1)),
                ("tipImages", new List<GameObject> { Ui(s, "WoundTip0"), Ui(s, "WoundTip1") }));
            // Two sprites, two thorns on the body at (12, 2) and (8, 2), their two UI counterparts
            // and two tips.
            s.clamp = Tool<ClinicClampView>(s, "Clamp", "plateUI", ("toSprites", new List<Sprite> { new Sprite(), new Sprite() }), ("checkTrans", OnBody(s, "Thorn", 12, 2, 8, 2)),
                ("thornTrans", new List<Transform> { Ui(s, "ThornUi0").transform, Ui(s, "ThornUi1").transform }), ("tipImages", new List<GameObject> { Ui(s, "ThornTip0"), Ui(s, "ThornTip1") }));
            // The plate starts at x -200, and the clamp test checks that it slides back there.
            s["Clamp.plateUI"].transform.localPosition = new Vector3(-200, 0, 0);
            s.echometer = Tool<ClinicEchometerView>(s, "Echometer", "toolTrans tipImage", ("checkTrans", Ui(s, "Heart", -100, 150).transform));
            s.injection = Tool<ClinicInjectionView>(s, "Injection", "fillImage thumbTrans fillFullUI fillEmptyUI fillBgParent fillUIParent tipImage",
                ("checkTrans", Ui(s, "Arm", 250, -50).transform));
            s.medicine = Tool<ClinicMedicineView>(s, "Medicine", "scaleTrans spoonAnim tipImage shiedlTrans", ("checkTrans", Ui(s, "Mouth", 0, 200).transform));
            // A one-second spoon clip, which the medicine test expects to be playing half a second
            // after the drop.
            s["Medicine.spoonAnim"].GetComponent<Animation>().clip = new AnimationClip { length = 1f };
            // Three X-ray spots at x -250, 0 and 250 pixels, each with a shield bone; the X-ray
            // test finds the chosen spot by its bone's scale.
            s.xray = Tool<ClinicXrayView>(s, "Xray", "toolTrans boneImageBg redTipUI", ("checkTrans", Enumerable.Range(0, 3).Select(i => Ui(s, "Spot" + i, -250 + i * 250, 0).transform).ToList()),
                ("shieldBoneTrans", Enumerable.Range(0, 3).Select(i => Ui(s, "Bone" + i).transform).ToList()));

            GameClinicSceneManager manager = Harness.Make("SceneManager", root.transform).AddComponent<GameClinicSceneManager>();
            // Hands the manager its UI parents by field name, reading each object from the objects
            // dictionary.
            foreach ((string field, string name) in new[] { ("toolsUIParent", "ToolsUI"), ("maskUI", "Mask"), ("checklistUI", "Checklist"), ("hideUIParent", "HideUI"),
                ("nextButton", "NextButton"), ("thinkBubbleParent", "ThinkBubble") })
                Harness.Set(manager, field, s[name]);
            manager.finishedEffect = new GameObject("FinishedEffect");
            // The win test later finds this effect's instance by the name "FinishedEffect(Clone)".
            EngineLoop.MakeAsset(manager.finishedEffect);
            manager.animatorController = new RuntimeAnimatorController();
            root.SetActive(true);
        });
        // The Doctor product is owned before the Clinic level is asked for.
        Harness.Own(GameProductId.Doctor);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Clinic);
        Harness.Run(2f);
        // Starts recording only now, after two seconds of loading.
        s.finished = Harness.Record(Harness.Get<GameData>().clinicToolFinishedSignal);
        return s;
    }

    static void Click(Clinic s, string button) { s[button].GetComponent<GameCommonNameButtonView>().OnPointerClick(null); }

    static string BubbleIcon(Clinic s) { return s["ThinkBubble"].transform.Find("Cloud/Icon").GetComponent<Image>().sprite.name; }

    [Fact]
    public void TheClinicDressesItsOwnCharacterDrawsTheScarsAndThornsAndItsBubbleSuggestsAnUnusedTool()
    {
        using Harness game = new Harness();
        game.Start();
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();
        GameCharacterController main = dress.CreateMainCharacter(true);
        GameData data = Harness.Get<GameData>();
        List<TallenorAssetData> asked = Harness.Record(Harness.Get<RequestClothAssetBundleSignal>());
        // Counts scene-start dispatches; exactly one is expected for entering.
        Func<int> started = Harness.Count(data.sceneStartSignal);
        Clinic clinic = Enter();

        // In the clinic, the current character is the clinic's own, scaled by 1.1, with the
        // manager's animator controller. It is dressed with the current role's design, and the
        // main character root is hidden.
        GameCharacterController baby = dress.mCurCharacterController;
        Assert.Equal("TempClinicCharacter", baby.selfCharacterName);
        Assert.Equal(Vector3.one * 1.1f, baby.mCharacterTrans.localScale);
        Assert.NotNull(clinic.Character.runtimeAnimatorController);
        Assert.Equal(data.GameDesignDressInfos(data.curRole), asked.Select(c => c.targetAssetId));
        Assert.False(dress.mCharacterRootTrans.gameObject.activeSelf);
        // Three scar or thorn kinds are drawn, each of them 0 or 1.
        Assert.Equal(3, data.allScarThornTypeList.Count);
        Assert.All(data.allScarThornTypeList, kind => Assert.InRange(kind, 0, 1));
        Assert.Equal(1, started());
        Assert.False(Input.multiTouchEnabled);

        // The controller enters its Idle state; the bubble comes some seconds after the scene is in.
        clinic.Character.Play("Idle", 0, 0);
        // After twelve seconds of the Idle state, the bubble shows one of the eight tool icons.
        Harness.Run(12f);
        Assert.Contains(BubbleIcon(clinic), new[] { "Band-Aid", "clinic_btn_clip", "clinic_btn_pill_1", "clinic_btn_spray", "clinic_btn_stethoscope",
            "icon_clinic_btn_injector", "icon_clinic_btn_termomete", "clinic_btn_xray" });

        // Leaving for the Map destroys the clinic character, makes the main character current
        // again, shows its root and turns multi-touch back on.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.True(baby == null);
        Assert.Same(main, dress.mCurCharacterController);
        Assert.True(dress.mCharacterRootTrans.gameObject.activeSelf);
        Assert.True(Input.multiTouchEnabled);
    }

    [Fact]
    public void TheThermometersTipOnTheTargetPlaysTheReadingFillsTheBarAndReportsTheThermometer()
    {
        using Harness game = new Harness();
        game.Start();
        Clinic clinic = Enter();
        Image bar = clinic["Thermometer.fillImage"].GetComponent<Image>();

        // Dragging one unit (100 pixels) right of the target fills nothing; only the drag that
        // lands on the target starts the reading.
        Drag(clinic.thermometer, clinic.ui, clinic.Pos("Target") + Vector3.right);
        Assert.Equal(0f, bar.fillAmount);
        clinic.thermometer.OnDrag(At(clinic.ui, clinic.Pos("Target")));
        Assert.True(clinic.Plays("Thermometer"));
        // Partway through, the bar is between 0.2 and 0.8 full and nothing is reported. Five
        // seconds in, the bar is full, the thermometer is reported and the tool is back in its
        // slot.
        Harness.Run(1.5f);
        Assert.InRange(bar.fillAmount, 0.2f, 0.8f);
        Assert.Empty(clinic.finished);
        Harness.Run(3.5f);
        Assert.Equal(1f, bar.fillAmount);
        Assert.Equal(new[] { ClinicToolType.Thermometer }, clinic.finished);
        Assert.Same(clinic["ThermometerSlot"].transform, clinic.thermometer.transform.parent);
    }

    [Fact]
    public void TheSprayFadesEachWoundItIsHeldOverAndReportsTheSprayWhenAllAreGone()
    {
        using Harness game = new Harness();
        game.Start();
        Clinic clinic = Enter();
        Renderer first = clinic["Wound0"].GetComponent<Renderer>(), second = clinic["Wound1"].GetComponent<Renderer>();

        // The spray's particle turns on while the tool is over a wound.
        Drag(clinic.spray, clinic.ui, OnUi(clinic, "Wound0"));
        Assert.True(clinic["Spray.sprayParticle"].activeSelf);
        // Half a second over a wound takes its alpha to about a half; 1.2 seconds clears it, and
        // the other wound stays opaque.
        Hold(clinic, clinic.spray, OnUi(clinic, "Wound0"), 0.5f);
        Assert.InRange(first.material.color.a, 0.3f, 0.7f);
        Hold(clinic, clinic.spray, OnUi(clinic, "Wound0"), 0.7f);
        Assert.Equal(0f, first.material.color.a);
        Assert.Equal(1f, second.material.color.a);
        // Moving to the UI origin, away from both wounds, turns the particle off.
        Hold(clinic, clinic.spray, Vector3.zero, 0.1f);
        Assert.False(clinic["Spray.sprayParticle"].activeSelf);
        // The second wound clears the same way; the report follows half a second after the last
        // wound is gone.
        Hold(clinic, clinic.spray, OnUi(clinic, "Wound1"), 1.2f);
        Assert.Equal(0f, second.material.color.a);
        Assert.Empty(clinic.finished);
        Harness.Run(0.5f);
        Assert.Equal(new[] { ClinicToolType.Spray }, clinic.finished);
    }

    [Fact]
    public void TheClampTakesEachThornNearItsPointDropsItInThePlateAndReportsTheClipWhenNoneIsLeft()
    {
        using Harness game = new Harness();
        game.Start();
        Clinic clinic = Enter();
        Transform plate = clinic["Clamp.plateUI"].transform;

        // Pressing one unit below the thorn leaves it in place; dragging onto it picks it up,
        // which scales the body thorn to zero.
        Drag(clinic.clamp, clinic.ui, OnUi(clinic, "Thorn0") + Vector3.down);
        Assert.Equal(Vector3.one, clinic["Thorn0"].transform.localScale);
        clinic.clamp.OnDrag(At(clinic.ui, OnUi(clinic, "Thorn0")));
        Assert.Equal(Vector3.zero, clinic["Thorn0"].transform.localScale);
        Harness.Run(0.5f);
        // With a thorn held, the plate slides from -200 to 165 within half a second.
        Assert.Equal(165f, plate.localPosition.x, 3);

        // Let go before the plate: the thorn is back and the plate goes.
        clinic.clamp.OnEndDrag(null);
        clinic.clamp.OnPointerUp(null);
        Assert.Equal(Vector3.one * 3, clinic["Thorn0"].transform.localScale);
        Harness.Run(0.5f);
        Assert.Equal(-200f, plate.localPosition.x, 3);

        // For each thorn in turn: pick it up, wait for the plate, then drag onto the plate's world
        // position. The thorn stays hidden, its UI thorn settles at x -200, and a single Clip
        // report comes once both are done.
        for (int i = 0; i < 2; i++)
        {
            Drag(clinic.clamp, clinic.ui, OnUi(clinic, "Thorn" + i));
            Harness.Run(0.5f);
            clinic.clamp.OnDrag(At(clinic.ui, plate.position));
            Assert.Equal(Vector3.zero, clinic["Thorn" + i].transform.localScale);
            Harness.Run(0.5f);
            Assert.Equal(-200f, clinic["ThornUi" + i].transform.localPosition.x, 3);
        }
        Assert.Equal(new[] { ClinicToolType.Clip }, clinic.finished);
    }

    [Fact]
    public void TheEchometerOnTheHeartOpensItsPopupWhichBeatsThreeTimesClosesAndReportsTheEchometer()
    {
        using Harness game = new Harness();
        game.Start();
        // The popup prefab is registered before entering, so the scene can open it; its child
        // fields are set by name.
        GameObject popup = Harness.Prefab("Clinic_Echometer_EffectPopup", typeof(RectTransform));
        ClinicEchometerPopupView view = popup.AddComponent<ClinicEchometerPopupView>();
        foreach (string child in new[] { "moveParent", "heartImage", "movePoint" })
            Harness.Set(view, child, Harness.Make(child, popup.transform, typeof(RectTransform)));
        Harness.Set(view, "fillWaveImage", Harness.Make("Wave", popup.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        Clinic clinic = Enter();

        // On the heart, the character plays Echometer and the popup opens.
        Drag(clinic.echometer, clinic.ui, clinic.Pos("Heart"));
        Harness.Run(0.3f);
        Assert.True(clinic.Plays("Echometer"));
        Assert.NotNull(Harness.Popup("Clinic_Echometer_EffectPopup"));
        Harness.Run(1.5f);
        Assert.Empty(clinic.finished);
        // By 5.8 seconds, three heartbeat sounds have played, the popup has closed and the
        // echometer is reported.
        Harness.Run(4f);
        Assert.Equal(3, Harness.Get<SoundManager>().Played(SoundLayer.Main).Count(id => id == "clinic_heart_beating"));
        Assert.Null(Harness.Popup("Clinic_Echometer_EffectPopup"));
        Assert.Equal(new[] { ClinicToolType.Echometer }, clinic.finished);
    }

    [Fact]
    public void TheInjectionOnTheArmDrainsWhileTheThumbMovesAndReportsTheInjection()
    {
        using Harness game = new Harness();
        game.Start();
        Clinic clinic = Enter();
        Image drug = clinic["Injection.fillImage"].GetComponent<Image>();
        Transform thumb = clinic["Injection.thumbTrans"].transform;

        // Dropped on the arm, the syringe drains over time and the character plays Pain.
        Drag(clinic.injection, clinic.ui, clinic.Pos("Arm"));
        Harness.Run(1.2f);
        Assert.InRange(drug.fillAmount, 0.1f, 0.5f);
        // The thumb follows the fill: y = fill / 0.6 × 24 − 7. For example, a fill of 0.3 gives
        // 0.5 × 24 − 7 = 5, and an empty syringe gives −7.
        Assert.Equal(drug.fillAmount / 0.6f * 24 - 7, thumb.localPosition.y, 3);
        Assert.True(clinic.Plays("Pain"));
        Assert.Empty(clinic.finished);
        Harness.Run(1.5f);
        Assert.Equal(0f, drug.fillAmount);
        Assert.Equal(-7f, thumb.localPosition.y, 3);
        Assert.True(clinic["Injection.fillEmptyUI"].activeSelf && !clinic["Injection.fillFullUI"].activeSelf);
        Assert.Equal(new[] { ClinicToolType.Injection }, clinic.finished);
    }

    [Fact]
    public void TheSpoonAtTheMouthIsEatenAndReportsTheMedicine()
    {
        using Harness game = new Harness();
        game.Start();
        Clinic clinic = Enter();

        // At the mouth, the spoon animation plays and the character plays EatMedicine; the report
        // follows about 1.5 seconds later.
        Drag(clinic.medicine, clinic.ui, clinic.Pos("Mouth"));
        Harness.Run(0.5f);
        Assert.True(clinic["Medicine.spoonAnim"].GetComponent<Animation>().isPlaying);
        Assert.True(clinic.Plays("EatMedicine"));
        Assert.Empty(clinic.finished);
        Harness.Run(1f);
        Assert.Equal(new[] { ClinicToolType.Medicine }, clinic.finished);
    }

    /// <summary>A splice-bone popup with its own camera: three pieces, each to be set on its place.</summary>
    static void SpliceBonePopup(string path)
    {
        // The popup uses its own orthographic camera for the pointer conversions in SetBones and
        // an AppModalView so that it can be closed.
        GameObject popup = Harness.Prefab(path, typeof(RectTransform), typeof(Camera), typeof(AppModalView));
        popup.GetComponent<Camera>().orthographic = true;
        for (int i = 0; i < 3; i++)
        {
            ClinicXrayBoneView bone = Harness.Make("Piece" + i, popup.transform, typeof(RectTransform), typeof(Image)).AddComponent<ClinicXrayBoneView>();
            // Pieces sit at y -3 and their places at y 1, one pair each at x -1, 0 and 1. Each
            // piece gets its own event so that a test can add a listener to it.
            bone.transform.localPosition = new Vector3(i - 1, -3, 0);
            bone.unityEvent = new UnityEngine.Events.UnityEvent();
            GameObject place = Harness.Make("Place" + i, popup.transform, typeof(RectTransform), typeof(Image));
            place.transform.localPosition = new Vector3(i - 1, 1, 0);
            Harness.Set(bone, "checkTrans", place.transform);
            Harness.Set(bone, "moveParent", popup.transform);
            Harness.Set(bone, "checkLimitLenght", 0.1f);
        }
    }

    /// <summary>Sets the popup's first pieces on their places, as the player drags them.</summary>
    static void SetBones(Transform popup, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each drag is converted through the popup's own camera, with 0.3 seconds run after
            // each piece is set.
            Drag(popup.Find("Piece" + i).GetComponent<ClinicXrayBoneView>(), popup.GetComponent<Camera>(), popup.Find("Place" + i).position);
            Harness.Run(0.3f);
        }
    }

    [Fact]
    public void TheXrayOnTheChosenSpotBlinksAndOpensItsSpliceBonePopupWhichReportsTheXrayOnlyWithAllThreeBonesSet()
    {
        using Harness game = new Harness();
        game.Start();
        // All three popups are registered, because the chosen spot differs from run to run.
        for (int i = 1; i <= 3; i++) SpliceBonePopup("Clinic_SpliceBone_" + i);
        Clinic clinic = Enter();
        GameData data = Harness.Get<GameData>();
        // The chosen spot is the one whose shield bone is at full scale; Single throws unless
        // exactly one bone is.
        int chosen = Enumerable.Range(0, 3).Single(i => clinic["Bone" + i].transform.localScale == Vector3.one);
        string name = "Clinic_SpliceBone_" + (chosen + 1);

        // Starts on the next spot round, (chosen + 1) % 3, so with chosen 2 it starts on Spot0;
        // off the chosen spot, the character only plays Still.
        Drag(clinic.xray, clinic.ui, clinic.Pos("Spot" + (chosen + 1) % 3));
        Assert.True(clinic.Plays("Still"));
        // Moving onto the chosen spot shows the red tip at once. The popup opens only after the
        // tip sound has played three times, by 1.3 seconds.
        clinic.xray.OnDrag(At(clinic.ui, clinic.Pos("Spot" + chosen)));
        Harness.Run(0.3f);
        Assert.True(clinic["Xray.redTipUI"].activeSelf);
        Assert.Null(Harness.Popup(name));
        Harness.Run(1f);
        Assert.Equal(3, Harness.Get<SoundManager>().Played(SoundLayer.Main).Count(id => id == "clinic_xray_tip"));

        // Two bones set, and the popup is closed: no X-ray.
        Transform popup = Harness.Popup(name);
        SetBones(popup, 2);
        // Each set piece raises the finished count and is hidden, and it no longer takes raycasts.
        Assert.Equal(2, data.spliceBoneFinishedNum);
        Assert.Equal(Vector3.zero, popup.Find("Piece1").localScale);
        Assert.False(popup.Find("Piece1").GetComponent<Image>().raycastTarget);
        popup.GetComponent<AppModalView>().Close();
        Harness.Run(0.1f);
        Assert.Empty(clinic.finished);
        // Closing early resets the count to zero and reports nothing.
        Assert.Equal(0, data.spliceBoneFinishedNum);

        // Dragging onto the chosen spot again reopens the popup.
        Drag(clinic.xray, clinic.ui, clinic.Pos("Spot" + chosen));
        Harness.Run(1.5f);
        popup = Harness.Popup(name);
        // The third bone set, the popup's own event closes it.
        popup.Find("Piece2").GetComponent<ClinicXrayBoneView>().unityEvent.AddListener(popup.GetComponent<AppModalView>().Close);
        SetBones(popup, 3);
        Assert.Null(Harness.Popup(name));
        Assert.Equal(new[] { ClinicToolType.Xray }, clinic.finished);
        // Once the X-ray is done, the chosen spot's shield bone is scaled to zero.
        Assert.Equal(Vector3.zero, clinic["Bone" + chosen].transform.localScale);
    }

    [Fact]
    public void EachReportedToolIsTickedAndLeavesTheBubbleEveryThirdStartsTheLollipopGameAndTheEighthBringsTheWin()
    {
        using Harness game = new Harness();
        game.Start();
        // The lollipop popup prefab is registered so that the scene can open it.
        Harness.Prefab("Commons/Game_Lollipop_Popup", typeof(RectTransform));
        Clinic clinic = Enter();
        GameData data = Harness.Get<GameData>();
        // No view is the plaster tool: its report stands for it.
        ClinicToolType[] tools = { ClinicToolType.Echometer, ClinicToolType.Medicine, ClinicToolType.Injection, ClinicToolType.Plast,
            ClinicToolType.Thermometer, ClinicToolType.Spray, ClinicToolType.Clip, ClinicToolType.Xray };
        // The second part's tools are used first, with the tray showing them.
        Click(clinic, "clinic_arraw_up");

        // Reports the first seven tools one at a time. Each report is appended to the finished
        // list and replays the checklist animation.
        for (int i = 0; i < 7; i++)
        {
            data.clinicToolFinishedSignal.Dispatch(tools[i]);
            Assert.Equal(tools.Take(i + 1), data.clinicToolFinishedList);
            Assert.True(clinic["Checklist"].GetComponent<Animation>().isPlaying);
            // Every third report starts the lollipop game: at i = 2 the count is 3 and 3 % 3 is 0,
            // so the character screams and the popup opens.
            bool lollipop = (i + 1) % 3 == 0;
            Assert.True(clinic.Plays(lollipop ? "common_scream" : "Happy"));
            Harness.Run(0.5f);
            Assert.Equal(lollipop, Harness.Popup("Game_Lollipop_Popup") != null);
            if (lollipop)
            {
                // During the lollipop game, HideUI slides to x 300; after success and closing, it
                // returns to -66 and the character goes back to Idle.
                Assert.Equal(300f, clinic["HideUI"].transform.localPosition.x, 3);
                Click(clinic, "feed_hit_head");
                Assert.True(clinic.Plays("common_scream"));
                data.startDragLollipopSignal.Dispatch();
                Assert.True(clinic.Plays("LolipopIdle"));
                // The lollipop game tells its success and closes its popup.
                data.lollipopDragSuccessSignal.Dispatch();
                Harness.Popup("Game_Lollipop_Popup").GetComponent<AppModalView>().Close();
                Harness.Run(0.5f);
                Assert.Equal(-66f, clinic["HideUI"].transform.localPosition.x, 3);
                Assert.True(clinic.Plays("Idle"));
            }
            // The second part's four done, the tray shows the first part.
            Assert.Equal(i >= 3 ? 0f : 560f, clinic["ToolsUI"].transform.localPosition.y, 3);
        }

        // With only the X-ray left, the bubble suggests it, and the next button stays at scale
        // zero.
        clinic.Character.Play("Idle", 0, 0);
        Harness.Run(20f);
        Assert.Equal("clinic_btn_xray", BubbleIcon(clinic));
        Assert.Equal(Vector3.zero, clinic["NextButton"].transform.localScale);

        // The eighth report plays Win and puts the finished effect at the next button; within 1.5
        // seconds the button has grown to between 1 and 1.1.
        data.clinicToolFinishedSignal.Dispatch(tools[7]);
        Assert.True(clinic.Plays("Win"));
        Assert.Equal(clinic.Pos("NextButton"), GameObject.Find("FinishedEffect(Clone)").transform.position);
        Harness.Run(1.5f);
        Assert.InRange(clinic["NextButton"].transform.localScale.x, 1f, 1.1f);
        // After the win, a Pain request leaves Win playing, and a head tap plays
        // common_tap_head_0.
        data.playAnimSignal.Dispatch("Pain");
        Assert.True(clinic.Plays("Win"));
        Click(clinic, "feed_hit_head");
        Assert.True(clinic.Plays("common_tap_head_0"));
    }

    [Fact]
    public void TheNameButtonsMoveTheTrayOpenTheChecklistWithItsTicksAndTapTheHead()
    {
        using Harness game = new Harness();
        game.Start();
        ClinicChecklistPopupView view = Harness.Prefab("Clinic_ChecklistPopup", typeof(RectTransform)).AddComponent<ClinicChecklistPopupView>();
        view.scaleParent = Harness.Make("Scale", view.transform, typeof(RectTransform));
        view.uiParent = Harness.Make("UI", view.transform, typeof(RectTransform));
        // Eight ticks, one for each tool, are placed under the popup's UI parent.
        view.imageFinishedList = Enumerable.Range(0, 8).Select(i => Harness.Make("Tick" + i, view.uiParent.transform, typeof(RectTransform))).ToList();
        Clinic clinic = Enter();

        // The up arrow moves the tray to y 560, and the down arrow brings it back to 0.
        Click(clinic, "clinic_arraw_up");
        Harness.Run(0.5f);
        Assert.Equal(560f, clinic["ToolsUI"].transform.localPosition.y, 3);
        Click(clinic, "clinic_arraw_down");
        Harness.Run(0.5f);
        Assert.Equal(0f, clinic["ToolsUI"].transform.localPosition.y, 3);

        // After the thermometer's report, the opened checklist scales in to 1. Only tick index 1
        // shows, at 1.4, while every other tick stays at zero.
        Harness.Get<GameData>().clinicToolFinishedSignal.Dispatch(ClinicToolType.Thermometer);
        Click(clinic, "Clinic_Checklist");
        Harness.Run(0.5f);
        Transform popup = Harness.Popup("Clinic_ChecklistPopup");
        Assert.Equal(Vector3.one, popup.Find("Scale").localScale);
        Assert.Equal(new[] { 0f, 1.4f, 0f, 0f, 0f, 0f, 0f, 0f }, Enumerable.Range(0, 8).Select(i => popup.Find("Scale/UI/Tick" + i).localScale.x));
        // HidePopup closes the checklist within half a second.
        popup.GetComponent<ClinicChecklistPopupView>().HidePopup();
        Harness.Run(0.5f);
        Assert.Null(Harness.Popup("Clinic_ChecklistPopup"));

        // Before any win, a head tap plays common_tap_head.
        Click(clinic, "feed_hit_head");
        Assert.True(clinic.Plays("common_tap_head"));
    }
}
