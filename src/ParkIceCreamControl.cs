/*
 * Runs the ice-cream tool: each truck tap raised through parkAddIce stacks one more coloured
 * scoop, and the fifth tap knocks the stack over onto the ground and the face. The shared step
 * counter is getIceCount in ParkData. gameStart and reset set it to 1, and onParkAddIceHandler
 * reads it and then increments it. onParkIceBeginDisappear slides every scoop away and, when the
 * truck scoop's tween ends, raises parkShowIcecreamHand(true). A later parkShowIcecreamHand(false)
 * with hasClearFace set calls reset, which hides the tool and reports the end.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using TabTale.Zenmenia;

public class ParkIceCreamControl : ParkToolBaseControl
{
    [Inject]
    public GameMainController mainController{get;set;}
    [Inject]
    public DragGestureSignal dragGestureSignal{get;set;}
    [Inject]
    public GamePlayerDressController dressController{get;set;}

    /// <summary>
    /// ice1 to ice5 are the stacked scoops. This code never switches ice1 on, while the others are
    /// switched on one per tap. Awake reads their materials in this order, so list index 0 is ice1.
    /// </summary>
    public GameObject ice1;
    public GameObject ice2;
    public GameObject ice3;
    public GameObject ice4;
    public GameObject ice5;


    public Animator truckAni;
    public Animator ice1Ani;
    public Animator ice2Ani;
    public Animator ice3Ani;
    public Animator ice4Ani;
    public Animator ice5Ani;

    /// <summary>
    /// These are the scoops shown after the stack falls: three on the face and five on the ground,
    /// all switched on only in the fifth-tap case.
    /// </summary>
    public GameObject iceFallFace1;
    public GameObject iceFallFace2;
    public GameObject iceFallFace3;
    public GameObject iceFall1;
    public GameObject iceFall2;
    public GameObject iceFall3;
    public GameObject iceFall4;
    public GameObject iceFall5;

    /// <summary>
    /// These hold per-renderer material instances from Awake, index-aligned with the ice, iceFall
    /// and iceFallFace fields. Renderer.material returns an instance, so colouring one scoop leaves
    /// other objects sharing the same asset untouched.
    /// </summary>
    private List<Material> ballMasList = new List<Material>();
    private List<Material> groundBallMasList = new List<Material>();
    private List<Material> faceBallMasList = new List<Material>();

    /// <summary>
    /// Stores the colour chosen for each stack scoop, so the fifth tap can give the fallen copies
    /// the same colours as the stack.
    /// </summary>
    private Color[] colorList = new Color[5];


	/// <summary>
	/// Collects the materials once. Each referenced object needs a MeshRenderer on itself or a
	/// child, or reading .material fails.
	/// </summary>
	private void Awake()
    {
        ballMasList.Add(ice1.GetComponentInChildren<MeshRenderer>().material);
        ballMasList.Add(ice2.GetComponentInChildren<MeshRenderer>().material);
        ballMasList.Add(ice3.GetComponentInChildren<MeshRenderer>().material);
        ballMasList.Add(ice4.GetComponentInChildren<MeshRenderer>().material);
        ballMasList.Add(ice5.GetComponentInChildren<MeshRenderer>().material);
        
        groundBallMasList.Add(iceFall1.GetComponentInChildren<MeshRenderer>().material);
        groundBallMasList.Add(iceFall2.GetComponentInChildren<MeshRenderer>().material);
        groundBallMasList.Add(iceFall3.GetComponentInChildren<MeshRenderer>().material);
        groundBallMasList.Add(iceFall4.GetComponentInChildren<MeshRenderer>().material);
        groundBallMasList.Add(iceFall5.GetComponentInChildren<MeshRenderer>().material);
        
        faceBallMasList.Add(iceFallFace1.GetComponentInChildren<MeshRenderer>().material);
        faceBallMasList.Add(iceFallFace2.GetComponentInChildren<MeshRenderer>().material);
        faceBallMasList.Add(iceFallFace3.GetComponentInChildren<MeshRenderer>().material);
    }

    protected override void OnEnable ()
    {
        base.OnEnable();

        // Listeners are added here and removed in OnDisable, so while the tool is inactive, truck
        // taps and disappear events don't reach it.
        ParkData.Instance.parkAddIce.AddListener(onParkAddIceHandler);
        ParkData.Instance.parkIceBeginDisappear.AddListener(onParkIceBeginDisappear);
        ParkData.Instance.parkShowIcecreamHand.AddListener(onParkShowIcecreamHandHandler);
    }

    protected override void OnDisable ()
    {
        base.OnDisable();

		ParkData.Instance.parkAddIce.RemoveListener(onParkAddIceHandler);
        ParkData.Instance.parkIceBeginDisappear.RemoveListener(onParkIceBeginDisappear);
        ParkData.Instance.parkShowIcecreamHand.RemoveListener(onParkShowIcecreamHandHandler);
    }
    
    private void onParkAddIceHandler()
    {
        ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Icecream, false);

        // getIceCount picks the step: 1 to 4 add a scoop and play the matching catch animations,
        // and 5 drops everything. Any other value matches no case, yet the count is still
        // incremented and the truck locked below.
        switch (ParkData.Instance.getIceCount)
        {
            case 1:
                colorList[0] = randomColor();
                ballMasList[0].SetColor("_Discolor", colorList[0]);

                // Step 1 only recolours ice1, which is not toggled here, and plays catch
                // animations for the body and the first scoop.
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_ICE_BABY_CATCH_02);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream1, ParkData.PARK_ICE_01_CATCH_02);

                break;
            case 2:
                colorList[1] = randomColor();
                ballMasList[1].SetColor("_Discolor", colorList[1]);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_ICE_BABY_CATCH_03);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream1, ParkData.PARK_ICE_01_CATCH_03);
                // Each later step recolours its own scoop, turns it on if hidden, and replays the
                // animation of every scoop already shown for the new stack height.
                if (!ice2.gameObject.activeSelf)
                {
                    ice2.gameObject.SetActive(true);
                }

                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream2, ParkData.PARK_ICE_02_CATCH_03);

                break;
            case 3:
                colorList[2] = randomColor();
                ballMasList[2].SetColor("_Discolor", colorList[2]);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_ICE_BABY_CATCH_04);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream1, ParkData.PARK_ICE_01_CATCH_04);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream2, ParkData.PARK_ICE_02_CATCH_04);

                if (!ice3.gameObject.activeSelf)
                {
                    ice3.gameObject.SetActive(true);
                }

                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream3, ParkData.PARK_ICE_03_CATCH_04);

                break;
            case 4:
                colorList[3] = randomColor();
                ballMasList[3].SetColor("_Discolor", colorList[3]);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_ICE_BABY_CATCH_05);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream1, ParkData.PARK_ICE_01_CATCH_05);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream2, ParkData.PARK_ICE_02_CATCH_05);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream3, ParkData.PARK_ICE_03_CATCH_05);
                if (!ice4.gameObject.activeSelf)
                {
                    ice4.gameObject.SetActive(true);
                }

                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream4, ParkData.PARK_ICE_04_CATCH_05);

                break;
            case 5:
                colorList[4] = randomColor();
                ballMasList[4].SetColor("_Discolor", colorList[4]);
                // Ground copies take the stack colours one to one, while the three face copies
                // reuse the colours of scoops 5, 2 and 3.
                groundBallMasList[0].SetColor("_Discolor", colorList[0]);
                groundBallMasList[1].SetColor("_Discolor", colorList[1]);
                groundBallMasList[2].SetColor("_Discolor", colorList[2]);
                groundBallMasList[3].SetColor("_Discolor", colorList[3]);
                groundBallMasList[4].SetColor("_Discolor", colorList[4]);
                faceBallMasList[0].SetColor("_Discolor", colorList[4]);
                faceBallMasList[1].SetColor("_Discolor", colorList[1]);
                faceBallMasList[2].SetColor("_Discolor", colorList[2]);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_ICE_BABY_FALL_DOWN);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream1, ParkData.PARK_ICE_01_FALL_DOWN);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream2, ParkData.PARK_ICE_02_FALL_DOWN);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream3, ParkData.PARK_ICE_03_FALL_DOWN);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream4, ParkData.PARK_ICE_04_FALL_DOWN);
                if (!ice5.gameObject.activeSelf)
                {
                    ice5.gameObject.SetActive(true);
                }

                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Icecream5, ParkData.PARK_ICE_05_FALL_DOWN);
                iceFallFace1.gameObject.SetActive(true);
                iceFallFace2.gameObject.SetActive(true);
                iceFallFace3.gameObject.SetActive(true);
                iceFall1.gameObject.SetActive(true);
                iceFall2.gameObject.SetActive(true);
                iceFall3.gameObject.SetActive(true);
                iceFall4.gameObject.SetActive(true);
                iceFall5.gameObject.SetActive(true);
                // Marks that the face now needs scraping; ParkIcecreamBuControl clears it once all
                // three face flags are set.
                ParkData.Instance.inClearFace = true;

                break;
        }
        // Runs after every case, so starting at 1 and tapping five times walks cases 1 to 5 and
        // leaves the count at 6.
        ParkData.Instance.getIceCount++;
        // Blocks further truck taps, because ParkIceCreamTruckControl returns early while this is
        // false.
        ParkData.Instance.iceTruckCanClick = false;
    }

    private void onParkIceBeginDisappear()
    {
        // All scoops head to the same world point (0, -0.1, 0) over 0.5 s, since LeanTween.move
        // works on world position.
        float duration = 0.5f;
        var v3 = new Vector3(0f, -0.1f, 0f);
        //掉落
        //地上的
        LeanTween.move(iceFall1, v3, duration);
        LeanTween.move(iceFall2, v3, duration);
        LeanTween.move(iceFall3, v3, duration);
        LeanTween.move(iceFall4, v3, duration);
        LeanTween.move(iceFall5, v3, duration);

        //脸上的
        LeanTween.move(ice2, v3, duration);
        LeanTween.move(ice3, v3, duration);
        LeanTween.move(ice4, v3, duration);
        LeanTween.move(ice5, v3, duration);

        //车上的最后一个
        LeanTween.move(ice1.transform.parent.gameObject, v3, duration).setOnComplete(groundIceDisappearEnd);
    }

    /// <summary>
    /// Resets only on a hide request (b false) after the face is cleared. ParkIcecreamBuControl
    /// sends such a request when its tool has returned with dragging stopped.
    /// </summary>
    private void onParkShowIcecreamHandHandler(bool b)
    {
        if (!b && ParkData.Instance.hasClearFace)
        {
            reset();
        }
    }

    /// <summary>
    /// Undoes what the add and disappear handlers changed: it hides scoops 2 to 5 and all fallen
    /// copies, puts them back at local zero, and clears the counter and face flags so the next run
    /// starts at step 1.
    /// </summary>
    private void reset()
    {
        ice2.gameObject.SetActive(false);
        ice3.gameObject.SetActive(false);
        ice4.gameObject.SetActive(false);
        ice5.gameObject.SetActive(false);

        iceFallFace1.gameObject.SetActive(false);
        iceFallFace2.gameObject.SetActive(false);
        iceFallFace3.gameObject.SetActive(false);
        //坠落的球
        iceFall1.gameObject.SetActive(false);
        iceFall2.gameObject.SetActive(false);
        iceFall3.gameObject.SetActive(false);
        iceFall4.gameObject.SetActive(false);
        iceFall5.gameObject.SetActive(false);

        var v3 = Vector3.zero;
        iceFall1.transform.localPosition = v3;
        iceFall2.transform.localPosition = v3;
        iceFall3.transform.localPosition = v3;
        iceFall4.transform.localPosition = v3;
        iceFall5.transform.localPosition = v3;
        // The truck scoop is moved by its parent in onParkIceBeginDisappear, so the parent is the
        // transform that has to be put back.
        ice1.transform.parent.localPosition = v3;

        ice2.transform.localPosition = v3;
        ice3.transform.localPosition = v3;
        ice4.transform.localPosition = v3;
        ice5.transform.localPosition = v3;


        ParkData.Instance.getIceCount = 1;
        ParkData.Instance.ice1OnFaceDisappear = false;
        ParkData.Instance.ice2OnFaceDisappear = false;
        ParkData.Instance.ice3OnFaceDisappear = false;
        ParkData.Instance.iceTruckCanClick = false;

        // The object is disabled before the callback, so OnDisable has already removed this tool's
        // listeners when the end is reported.
        this.gameObject.SetActive(false);
        if (gameEndCallBack != null)
        {
            gameEndCallBack(getToolType());
        }
    }

    private void groundIceDisappearEnd()
    {
        ParkData.Instance.parkShowIcecreamHand.Dispatch(true);
    }

    /// <summary>
    /// Starts a round at step 1, because the add handler reads the count before incrementing it.
    /// </summary>
    public override void gameStart()
    {
        base.gameStart();
        ParkData.Instance.getIceCount = 1;
    }

    /// <summary>
    /// Each channel comes from the integer Random.Range(1, 255), so it lies in 1..254, and alpha is
    /// always 255. For example, 10, 200 and 254 give an opaque colour that is set on the shader's
    /// _Discolor property.
    /// </summary>
    private Color randomColor()
    {
        return new Color32((byte)Random.Range(1, 255), (byte)Random.Range(1, 255), (byte)Random.Range(1, 255), (byte)255);
    }
}
