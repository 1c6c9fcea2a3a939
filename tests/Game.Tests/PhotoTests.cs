/*
 * Drives the photo studio scene inside a Harness and checks what it shows and what it stores.
 * Studio registers a builder that lays out a camera, a scaled canvas, the test's own views and
 * then the scene manager. It then starts the game, owns the studio product, loads the scene and
 * runs two seconds before returning. Tests act the way input would: drag gestures broadcast under
 * GameRoot, calls on the scene manager, and button clicks. Results are read back through the small
 * helpers, and shared state such as GameData and the signals is fetched through Harness.Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhotoTests
{
    /// <summary>Starts the game, owns the studio and enters it; its scene holds the scene manager and what build makes under its canvas.</summary>
    static Harness Studio(Action<Transform> build)
    {
        // The harness is created before the scene builder is registered and is started only
        // afterwards, so the builder is in place when the load signal asks for PhotoStudio.
        Harness game = new Harness();
        Harness.Scene("PhotoStudio", () =>
        {
            Harness.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            CanvasScaler scaler = Harness.Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler)).GetComponent<CanvasScaler>();
            // Tests never use these numbers directly: expected positions and crops are computed
            // from CanvasRect, whatever size the canvas ends up with.
            scaler.referenceResolution = new Vector2(1366, 768);
            scaler.matchWidthOrHeight = 1;
            // The test's views are built here, before the scene manager below, so they are already
            // in the hierarchy when the manager is created.
            build(scaler.transform);
            Harness.Make("SceneManager", null, typeof(GamePhotoStudioSceneManager));
        });
        // The order is Start, then ownership, then the load; the two seconds of Run let the load
        // and the first frames finish before the caller reads anything.
        game.Start();
        Harness.Own(GameProductId.Photobooth);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.PhotoStudio);
        Harness.Run(2f);
        return game;
    }

    /// <summary>
    /// Read anew on each call, so it reflects the canvas of whichever studio scene is loaded.
    /// </summary>
    static Rect CanvasRect() { return GameObject.Find("Canvas").GetComponent<RectTransform>().rect; }

    /// <summary>A full-screen background view on a RawImage, with one serialized field set.</summary>
    static T Background<T>(Transform canvas, string field, object value) where T : Component
    {
        GameObject go = Harness.Make(typeof(T).Name, canvas, typeof(RectTransform), typeof(RawImage));
        // The size equals the canvas rect, which with a new RectTransform's centred anchors makes
        // the view cover the whole canvas.
        go.GetComponent<RectTransform>().sizeDelta = canvas.GetComponent<RectTransform>().rect.size;
        // The view is added while the object is inactive, so it does not wake until
        // SetActive(true) below; its Awake and OnEnable then already see the field written by
        // Harness.Set.
        go.SetActive(false);
        T view = go.AddComponent<T>();
        Harness.Set(view, field, value);
        go.SetActive(true);
        return view;
    }

    /// <summary>
    /// Rounded to whole units so positions can be compared with Mathf.Round(width) despite float
    /// drift.
    /// </summary>
    static float[] Xs(IEnumerable<Component> views) { return views.Select(v => Mathf.Round(v.transform.localPosition.x)).ToArray(); }

    static Texture Shown(Component view) { return view.GetComponent<RawImage>().texture; }

    static GamePhotoStudioSceneManager Manager { get { return UnityEngine.Object.FindObjectOfType<GamePhotoStudioSceneManager>(); } }

    /// <summary>A finger drawn across the screen by dx, as FingerGestures tells the root.</summary>
    static void Drag(ContinuousGesturePhase phase, float dx)
    {
        // Every gesture starts at the same point and moves only horizontally, so dx alone decides
        // the swipe; DontRequireReceiver keeps Unity from complaining when nothing under GameRoot
        // handles OnDrag.
        Vector2 from = new Vector2(600f, 300f);
        GameObject.Find("GameRoot").BroadcastMessage("OnDrag", new DragGesture { Phase = phase, StartPosition = from, Position = from + new Vector2(dx, 0f) }, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only single digits fit the fixed "0" prefix: Bg(6) loads "PhotoStudio/photo_bg_06".
    /// </summary>
    static Texture Bg(int number) { return Resources.Load<Texture2D>("PhotoStudio/photo_bg_0" + number); }

    [Fact]
    public void OnEntryThePicturesShowADragPastTheThresholdMovesOneSlotAShortOneSpringsBackAndTheKindIsChosen()
    {
        // Filled inside the builder callback, so it is set only once Studio has loaded the scene.
        GamePhotoBgImageView[] slots = null;
        using Harness game = Studio(canvas =>
        {
            slots = Enumerable.Range(0, 3).Select(i => Background<GamePhotoBgImageView>(canvas, "selfBgIndex", i)).ToArray();
            // Backgrounds 2 and 3 get square 1000 by 1000 textures and 6 gets a wide 2000 by 1000
            // one, so the crop of each shape can be checked.
            foreach ((int number, int w) in new[] { (2, 1000), (3, 1000), (6, 2000) })
                EngineLoop.RegisterResource("PhotoStudio/photo_bg_0" + number, new Texture2D(w, 1000, TextureFormat.RGB24, false));
        });
        GameData data = Harness.Get<GameData>();
        float width = CanvasRect().width, x = Mathf.Round(width);

        Assert.Equal(new[] { -x, 0, x }, Xs(slots));
        Assert.All(slots, s => Assert.Equal(0f, s.transform.localPosition.y));
        Assert.Equal(new[] { Bg(1), Bg(2), Bg(3) }, slots.Select(Shown));
        // A square picture on a wider canvas shows only part of its height: on a 1366 by 768
        // canvas the uv height would be 768 / 1366, about 0.562.
        Assert.Equal(CanvasRect().height / width, slots[1].GetComponent<RawImage>().uvRect.height, 4);
        Assert.Equal(1, data.PhotoStudioCenterImageIndex);

        // A swipe to the right brings the previous background in; the first one's previous is the last.
        Drag(ContinuousGesturePhase.Started, 0f);
        // 500 pixels is past the swipe threshold; Ended followed by two seconds of Run lets the
        // strip finish its move.
        Drag(ContinuousGesturePhase.Updated, 500f);
        Drag(ContinuousGesturePhase.Ended, 500f);
        Harness.Run(2f);
        // The strip rotated: slot 0 is centred, slot 1 moved right, and slot 2 wrapped round to
        // the left and was given the last background.
        Assert.Equal(new[] { 0, x, -x }, Xs(slots));
        Assert.Same(Bg(6), Shown(slots[2]));
        // The wide picture after a square one is cut at its sides only.
        float cut = width / CanvasRect().height / 2;
        // cut is the share of the 2:1 texture's width that fits the canvas aspect. A 1366 by 768
        // canvas would give 1366 / 768 / 2, about 0.889, so the uv rect starts near 0.055 and
        // keeps the full height.
        Assert.Equal(new Rect((1 - cut) / 2, 0, cut, 1), slots[2].GetComponent<RawImage>().uvRect);
        Assert.Equal(0, data.PhotoStudioCenterImageIndex);

        Drag(ContinuousGesturePhase.Started, 0f);
        // While the finger moves, the centred slot follows it one to one.
        Drag(ContinuousGesturePhase.Updated, -300f);
        Assert.Equal(-300f, slots[0].transform.localPosition.x);
        // 300 pixels falls short of the threshold, so the strip springs back and the centre index
        // stays 0; the threshold therefore lies between 300 and 500.
        Drag(ContinuousGesturePhase.Ended, -300f);
        Harness.Run(2f);
        Assert.Equal(new[] { 0, x, -x }, Xs(slots));
        Assert.Equal(0, data.PhotoStudioCenterImageIndex);

        // Another kind parks the strip; coming back puts the slots around the kept centre.
        Manager.ChooseBgType((int)PhotoBgType.RealBg_BackCamera);
        // Choosing a camera kind moves every slot up to y 1000.
        Assert.All(slots, s => Assert.Equal(1000f, s.transform.localPosition.y));
        // Back on pictures, slot 0 shows Bg(1), slot 1 shows Bg(2) and slot 2 shows the wrapped
        // last one, Bg(6), around the kept centre index 0.
        Manager.ChooseBgType((int)PhotoBgType.ImageBg);
        Assert.Equal(new[] { Bg(1), Bg(2), Bg(6) }, slots.Select(Shown));
        Assert.All(slots, s => Assert.Equal(0f, s.transform.localPosition.y));
    }

    [Fact]
    public void TheChosenCameraFillsTheScreenCroppedAndMirroredAsTheDeviceNeeds()
    {
        GamePhotoRealBgImageView front = null, back = null;
        // The front view wakes first, so the back view hears the choice of the front camera after it.
        using Harness game = Studio(canvas =>
        {
            front = Background<GamePhotoRealBgImageView>(canvas, "selfBgType", PhotoBgType.RealBg_FrontCamera);
            back = Background<GamePhotoRealBgImageView>(canvas, "selfBgType", PhotoBgType.RealBg_BackCamera);
        });
        // The platform is set after Start, and everything checked below, including the mirrored
        // front feed, happens under IPhonePlayer.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Rect screen = CanvasRect();

        Manager.ChooseBgType((int)PhotoBgType.RealBg_FrontCamera);
        // The front view now shows a WebCamTexture opened on the device named "Front Camera".
        WebCamTexture camera = (WebCamTexture)Shown(front);
        Assert.Equal("Front Camera", camera.deviceName);
        Assert.True(camera.isPlaying);
        Assert.Null(Shown(back));
        Assert.Equal(1000f, back.transform.localPosition.y);
        // A 640 by 480 frame is fed, and half a second is run so the view can fit the frame to the
        // screen.
        camera.Feed(640, 480, new Color[640 * 480]);
        Harness.Run(0.5f);
        Rect uv = front.GetComponent<RawImage>().uvRect;
        // Scaled to the screen width, the feed is screen.width * 480 / 640 tall, and height is the
        // share of that the screen shows. For 1366 by 768 this is 768 / 1024.5, about 0.75,
        // centred at y 0.125, while the full width stays.
        float height = screen.height / (screen.width / 640 * 480);
        Assert.Equal(height, uv.height, 4);
        Assert.Equal((1 - height) / 2, uv.y, 4);
        Assert.Equal(1f, uv.width);
        // The front feed is flipped horizontally through a negative x scale rather than through
        // the uv rect.
        Assert.Equal(new Vector3(-1, 1, 1), front.transform.localScale);
        // The view is two units larger than the screen in each direction.
        Assert.Equal(screen.size + new Vector2(2, 2), front.GetComponent<RectTransform>().rect.size);
        // The device turned over after the crop: the feed turns with it.
        Screen.orientation = ScreenOrientation.LandscapeRight;
        Harness.Run(0.1f);
        // The orientation is set back before another frame runs, so the assertion sees the scale
        // made during the tenth of a second in LandscapeRight, with both axes flipped compared
        // with before.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Assert.Equal(new Vector3(1, -1, 1), front.transform.localScale);

        // Switching to the back camera stops the front feed, opens "Back Camera" on the back view
        // and swaps which view is parked.
        Manager.ChooseBgType((int)PhotoBgType.RealBg_BackCamera);
        Assert.False(camera.isPlaying);
        Assert.Equal("Back Camera", ((WebCamTexture)Shown(back)).deviceName);
        Assert.Equal(1000f, front.transform.localPosition.y);
        Assert.Equal(0f, back.transform.localPosition.y);
        // Leaving the camera kinds stops the back feed too.
        Manager.ChooseBgType((int)PhotoBgType.ImageBg);
        Assert.False(((WebCamTexture)Shown(back)).isPlaying);
    }

    [Fact]
    public void APhotoPlaysTheShutterFitsTheScreenIsKeptInTheAlbumAndClosingResumesTime()
    {
        using Harness game = Studio(canvas => { });
        // The photo popup prefab is registered under this resource path and built by hand: a
        // Scale_Parent holding a 100 by 600 frame, a 1000 by 560 photo, a Save button and a close
        // image.
        GameObject prefab = Harness.Prefab("PhotoStudio/PhotoStudio_Photo", typeof(RectTransform));
        Transform scale = Harness.Make("Scale_Parent", prefab.transform, typeof(RectTransform)).transform;
        Image frame = Harness.Make("Frame", scale, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        frame.rectTransform.sizeDelta = new Vector2(100, 600);
        RawImage photo = Harness.Make("Photo", scale, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
        photo.rectTransform.sizeDelta = new Vector2(1000, 560);
        Harness.Make("Save", scale, typeof(RectTransform), typeof(GameCommonIdButtonView)).GetComponent<GameCommonIdButtonView>().buttonId = GameButtonID.Photo_SavePhoto;
        // The view's fields are wired on the prefab, so the popup instance made from it carries
        // the same references.
        PhotoStudioPhotoPrefabView view = prefab.AddComponent<PhotoStudioPhotoPrefabView>();
        view.Scale_Parent = scale.gameObject;
        view.mPhotoImageBG = frame;
        view.mPhotoImage = photo;
        view.mCloseBtnImage = Harness.Make("Close", scale, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        GamePluginManager plugins = Harness.Get<GamePluginManager>();
        // Harness.Record collects each dispatch of the pause signal and of the album save signal,
        // in order.
        List<bool> paused = Harness.Record(Harness.Get<GameData>().pauseGameSignal);
        List<string> saved = Harness.Record(Harness.Get<PhotoAlbumSaveImageSignal>());

        // The shutter button pauses time while the photo shows.
        Manager.TakePhoto();
        Harness.Run(0.6f);
        // The popup shown is a separate instance, so its view is fetched again instead of reusing
        // the prefab's.
        view = Harness.Popup("PhotoStudio_Photo").GetComponent<PhotoStudioPhotoPrefabView>();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new[] { true }, paused);
        Assert.Contains("1.19", Harness.Get<SoundManager>().Played(SoundLayer.Main));
        Assert.Equal(1f, view.Scale_Parent.transform.localScale.x, 3);
        // The frame keeps a height of 600 and takes the screen's aspect: a 1366 by 768 screen
        // gives 1366 * 600 / 768, about 1067.
        float frameWidth = Screen.width * 600f / Screen.height;
        Assert.Equal(frameWidth, view.mPhotoImageBG.rectTransform.rect.width, 3);
        float photoWidth = Screen.width * 560f / Screen.height;
        // The photo takes the screen's aspect at a height of 560 and is then widened by 34
        // thousandths: about 996 for 1366 by 768, plus about 33.9, giving roughly 1029.9.
        Assert.Equal(photoWidth + 34 * photoWidth / 1000, view.mPhotoImage.rectTransform.rect.width, 3);
        // The close image sits 30 units in from the frame's right edge.
        Assert.Equal(frameWidth / 2 - 30, view.mCloseBtnImage.rectTransform.localPosition.x, 3);
        Assert.Equal(new Vector2(Screen.width, Screen.height), new Vector2(view.mPhotoImage.texture.width, view.mPhotoImage.texture.height));

        view.transform.Find("Scale_Parent/Save").GetComponent<GameCommonIdButtonView>().OnPointerClick(null);
        // Save dispatches the album save signal exactly once, carrying the path of the file it
        // wrote.
        string path = Assert.Single(saved);
        Assert.Equal(Application.temporaryCachePath, Path.GetDirectoryName(path));
        // Only the file's first four bytes are compared, against a fixed header.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(path).Take(4));
        GameData data = Harness.Get<GameData>();
        // Exactly one file lands in the album folder, and it is byte for byte the same as the one
        // in the temporary cache.
        string kept = Assert.Single(Directory.GetFiles(data.PhotoAlbumPath));
        Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(kept));
        // The newest entry of listPhotoImageData is an album image pointing at the kept file, and
        // the list holds 7 entries afterwards.
        Assert.Equal((AssetCategoryType.Photo_AlbumImage, kept, 7), (data.listPhotoImageData.Last().targetCategoryType, data.listPhotoImageData.Last().targetIconPaths[0], data.listPhotoImageData.Count));

        // Closing the popup and waiting 0.6 seconds destroys it, after which Unity's overloaded ==
        // reports the view as null.
        view.prefabViewDisAppear();
        Harness.Run(0.6f);
        Assert.True(view == null);
        // Closing restores time, clears PauseTimeWhenTakeScreenShot and dispatches the pause
        // signal with false after the earlier true.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(plugins.PauseTimeWhenTakeScreenShot);
        Assert.Equal(new[] { true, false }, paused);

        // The album outlives the run.
        EngineLoop.Reset();
        game.Start();
        Assert.Equal(kept, Harness.Get<GameData>().listPhotoImageData.Last().targetIconPaths[0]);
    }
}
