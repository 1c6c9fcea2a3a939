using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ClinicTests
{
    /// <summary>What the Clinic scene holds that the tests reach.</summary>
    class Clinic
    {
        public GameClinicSceneManager manager;
        public ClinicThermometerView thermometer;
        public ClinicSprayView spray;
        public ClinicClampView clamp;
        public ClinicEchometerView echometer;
        public ClinicInjectionView injection;
        public ClinicMedicineView medicine;
        public ClinicXrayView xray;
        public Camera ui, main;
        public Transform canvas;
        public readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
        public GameObject this[string name] { get { return objects[name]; } }
        public Animator Character { get { return Harness.Get<GamePlayerDressController>().mCurCharacterController.GetComponent<Animator>(); } }
    }

    /// <summary>A UI object under the canvas (pixels: the canvas is scaled to a hundredth).</summary>
    static GameObject Ui(Clinic s, string name, float x, float y, params Type[] types)
    {
        GameObject go = Harness.Make(name, s.canvas, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        go.transform.localPosition = new Vector3(x, y, 0);
        s.objects[name] = go;
        return go;
    }

    /// <summary>A tool with its image in its slot; it moves under Top while held.</summary>
    static T Tool<T>(Clinic s, string name, float x, float y, params (string, object)[] fields) where T : TallenorUIDragView
    {
        GameObject go = Harness.Make(name, Ui(s, name + "Slot", x, y).transform, typeof(RectTransform), typeof(Image));
        T tool = go.AddComponent<T>();
        Harness.Set(tool, "moveParent", s["Top"].transform);
        Harness.Set(tool, "checkLimitLenght", 0.25f);
        foreach ((string field, object value) in fields) Harness.Set(tool, field, value);
        return tool;
    }

    /// <summary>A wound or thorn on the baby, in the main camera's world.</summary>
    static Transform OnBody(Clinic s, string name, float x, float y)
    {
        GameObject go = Harness.Make(name, s.main.transform.parent, typeof(MeshRenderer));
        go.transform.position = new Vector3(x, y, 0);
        return go.transform;
    }

    /// <summary>Where a point of the baby shows on the UI camera's plane.</summary>
    static Vector3 OnUi(Clinic s, Transform body)
    {
        Vector3 p = s.ui.ScreenToWorldPoint(s.main.WorldToScreenPoint(body.position));
        p.z = 0;
        return p;
    }

    static PointerEventData At(Clinic s, Vector3 world)
    {
        return new PointerEventData(EventSystem.current) { position = s.ui.WorldToScreenPoint(world) };
    }

    /// <summary>Presses the tool and drags it to that point.</summary>
    static void Drag(Clinic s, TallenorUIDragView tool, Vector3 world)
    {
        tool.OnPointerDown(At(s, world));
        tool.OnBeginDrag(At(s, world));
        tool.OnDrag(At(s, world));
    }

    /// <summary>Holds the dragged tool at that point frame after frame, while the event system sends drags.</summary>
    static void Hold(Clinic s, TallenorUIDragView tool, Vector3 world, float seconds)
    {
        for (float t = 0; t < seconds && EventSystem.current != null; t += EngineLoop.FrameTime)
        {
            Harness.Run(EngineLoop.FrameTime);
            tool.OnDrag(At(s, world));
        }
    }

    static Vector3 Pos(Clinic s, string name) { return s[name].transform.position; }

    static GameObject Popup(string path, params Type[] components)
    {
        GameObject popup = Harness.Prefab(path, components);
        popup.AddComponent<RectTransform>();
        return popup;
    }

    /// <summary>Enters the Clinic scene, built as the scene file holds it.</summary>
    static Clinic Enter()
    {
        Clinic s = new Clinic();
        Harness.Scene("Clinic", () =>
        {
            GameObject root = new GameObject("ClinicScene");
            root.SetActive(false);
            Harness.Make("EventSystem", root.transform, typeof(EventSystem));
            s.main = Harness.Make("Main Camera", root.transform, typeof(Camera)).GetComponent<Camera>();
            s.main.gameObject.tag = "MainCamera";
            s.main.orthographic = true;
            s.main.transform.position = new Vector3(10, 0, -10);
            s.ui = Harness.Make("Camera_UI", root.transform, typeof(Camera)).GetComponent<Camera>();
            s.ui.orthographic = true;
            s.canvas = Harness.Make("Canvas_UI", s.ui.transform, typeof(RectTransform)).transform;
            s.canvas.localScale = Vector3.one * 0.01f;
            Ui(s, "Top", 0, 0);
            foreach (string name in new[] { "ToolsUI", "HideUI", "NextButton", "Metal", "Shadow", "Tip", "EchoTool", "EchoTip",
                "FillFull", "FillEmpty", "FillBg", "FillUI", "InjectTip", "MedicineScale", "MedicineTip", "Shield", "XrayTool",
                "BoneBg", "RedTip", "Plate", "SprayParticle", "clinic_arraw_up", "clinic_arraw_down", "Clinic_Checklist", "feed_hit_head" })
                Ui(s, name, 0, 0);
            foreach (string name in new[] { "clinic_arraw_up", "clinic_arraw_down", "Clinic_Checklist", "feed_hit_head" })
                s[name].AddComponent<GameCommonNameButtonView>();
            s["SprayParticle"].AddComponent<ParticleSystem>();
            s["Plate"].transform.localPosition = new Vector3(-200, 0, 0);
            Ui(s, "Mask", 0, 0, typeof(Mask));
            Ui(s, "Checklist", 0, 0, typeof(Animation)).GetComponent<Animation>().clip = new AnimationClip { name = "tick", length = 0.5f };
            Transform bubble = Ui(s, "ThinkBubble", 0, 0).transform;
            Harness.Make("Icon", Harness.Make("Cloud", bubble).transform, typeof(Image));
            GameObject effect = new GameObject("FinishedEffect");
            EngineLoop.MakeAsset(effect);

            s.thermometer = Tool<ClinicThermometerView>(s, "Thermometer", -300, -300, ("fillImage", Ui(s, "Fill", 0, 0, typeof(Image)).GetComponent<Image>()),
                ("checkTrans", Ui(s, "ThermometerTarget", 200, 100).transform), ("metalUI", s["Metal"]), ("shadowImage", s["Shadow"].AddComponent<Image>().gameObject),
                ("tipImage", s["Tip"]));
            Transform[] wounds = { OnBody(s, "Wound0", 11, 1), OnBody(s, "Wound1", 9, -1) };
            s.spray = Tool<ClinicSprayView>(s, "Spray", -200, -300, ("sprayParticle", s["SprayParticle"].GetComponent<ParticleSystem>()),
                ("checkTrans", wounds.ToList()), ("tipImages", new List<GameObject> { Ui(s, "WoundTip0", 100, 100), Ui(s, "WoundTip1", -100, -100) }));
            Transform[] thorns = { OnBody(s, "Thorn0", 12, 2), OnBody(s, "Thorn1", 8, 2) };
            s.clamp = Tool<ClinicClampView>(s, "Clamp", -100, -300, ("toSprites", new List<Sprite> { new Sprite(), new Sprite() }), ("plateUI", s["Plate"]),
                ("checkTrans", thorns.ToList()), ("thornTrans", new List<Transform> { Ui(s, "ThornUi0", 0, 0).transform, Ui(s, "ThornUi1", 0, 0).transform }),
                ("tipImages", new List<GameObject> { Ui(s, "ThornTip0", 0, 0), Ui(s, "ThornTip1", 0, 0) }));
            s.echometer = Tool<ClinicEchometerView>(s, "Echometer", 0, -300, ("toolTrans", s["EchoTool"]), ("checkTrans", Ui(s, "Heart", -100, 150).transform),
                ("tipImage", s["EchoTip"]));
            s.injection = Tool<ClinicInjectionView>(s, "Injection", 100, -300, ("fillImage", Ui(s, "Drug", 0, 0, typeof(Image)).GetComponent<Image>()),
                ("thumbTrans", Ui(s, "Thumb", 0, 0).transform), ("checkTrans", Ui(s, "Arm", 250, -50).transform), ("fillFullUI", s["FillFull"]),
                ("fillEmptyUI", s["FillEmpty"]), ("fillBgParent", s["FillBg"]), ("fillUIParent", s["FillUI"]), ("tipImage", s["InjectTip"]));
            Animation spoon = Ui(s, "Spoon", 0, 0, typeof(Animation)).GetComponent<Animation>();
            spoon.clip = new AnimationClip { name = "spoon", length = 1f };
            s.medicine = Tool<ClinicMedicineView>(s, "Medicine", 200, -300, ("scaleTrans", s["MedicineScale"].transform), ("checkTrans", Ui(s, "Mouth", 0, 200).transform),
                ("spoonAnim", spoon), ("tipImage", s["MedicineTip"]), ("shiedlTrans", s["Shield"].transform));
            s.xray = Tool<ClinicXrayView>(s, "Xray", 300, -300, ("toolTrans", s["XrayTool"]), ("boneImageBg", s["BoneBg"]), ("redTipUI", s["RedTip"]),
                ("checkTrans", Enumerable.Range(0, 3).Select(i => Ui(s, "Spot" + i, -250 + i * 250, 0).transform).ToList()),
                ("shieldBoneTrans", Enumerable.Range(0, 3).Select(i => Ui(s, "Bone" + i, 0, 0).transform).ToList()));

            s.manager = Harness.Make("SceneManager", root.transform).AddComponent<GameClinicSceneManager>();
            foreach ((string field, string name) in new[] { ("toolsUIParent", "ToolsUI"), ("maskUI", "Mask"), ("checklistUI", "Checklist"), ("hideUIParent", "HideUI"),
                ("nextButton", "NextButton"), ("thinkBubbleParent", "ThinkBubble") })
                Harness.Set(s.manager, field, s[name]);
            s.manager.finishedEffect = effect;
            s.manager.animatorController = new RuntimeAnimatorController();
            root.SetActive(true);
        });
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Clinic);
        Harness.Run(2f);
        return s;
    }

    static void Click(Clinic s, string button) { s[button].GetComponent<GameCommonNameButtonView>().OnPointerClick(null); }

    [Fact]
    public void TheClinicDressesItsOwnCharacterDrawsTheScarsAndThornsAndItsBubbleSuggestsAnUnusedTool()
    {
        using Harness game = new Harness();
        game.Start();
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();
        GameCharacterController main = dress.CreateMainCharacter(true);
        GameData data = Harness.Get<GameData>();
        List<TallenorAssetData> asked = Harness.Record(Harness.Get<RequestClothAssetBundleSignal>());
        Func<int> started = Harness.Count(data.sceneStartSignal);
        Clinic clinic = Enter();

        GameCharacterController baby = dress.mCurCharacterController;
        Assert.Equal("TempClinicCharacter", baby.selfCharacterName);
        Assert.Equal(Vector3.one * 1.1f, baby.mCharacterTrans.localScale);
        Assert.Same(clinic.manager.animatorController, clinic.Character.runtimeAnimatorController);
        Assert.Equal(data.GameDesignDressInfos(data.curRole), asked.Select(c => c.targetAssetId));
        Assert.False(dress.mCharacterRootTrans.gameObject.activeSelf);
        Assert.Equal(3, data.allScarThornTypeList.Count);
        Assert.All(data.allScarThornTypeList, kind => Assert.InRange(kind, 0, 1));
        Assert.Empty(data.clinicToolFinishedList);
        Assert.Equal(1, started());
        Assert.False(Input.multiTouchEnabled);
        Assert.Equal(Vector3.zero, clinic["NextButton"].transform.localScale);

        // The controller enters its Idle state; the bubble comes some seconds after the scene is in.
        clinic.Character.Play("Idle", 0, 0);
        Harness.Run(12f);
        string[] icons = { "Band-Aid", "clinic_btn_clip", "clinic_btn_pill_1", "clinic_btn_spray", "clinic_btn_stethoscope",
            "icon_clinic_btn_injector", "icon_clinic_btn_termomete", "clinic_btn_xray" };
        Assert.Contains(clinic["ThinkBubble"].GetComponentInChildren<Image>().sprite.name, icons);

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.True(baby == null);
        Assert.Same(main, dress.mCurCharacterController);
        Assert.True(dress.mCharacterRootTrans.gameObject.activeSelf);
        Assert.True(Input.multiTouchEnabled);
    }
}
