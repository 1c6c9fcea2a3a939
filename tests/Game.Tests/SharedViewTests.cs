/*
 * Tests for shared UI views: a draggable base button, a drag tool, a popup that scales in, the
 * feeding tip hand and the mood value held in GameData. Canvas() builds an orthographic UI camera
 * with the canvas as its child, so drag checks can compare positions with that camera's
 * ScreenToWorldPoint. Pointer events go straight to a button's EventTrigger or to the view itself.
 * Harness.Run advances time so that tweens and timers finish before the asserts.
 */
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SharedViewTests
{
    /// <summary>A UI camera with a canvas under it, as the scenes hold their UI.</summary>
    static Transform Canvas()
    {
        // The camera is the canvas's parent, and tests reach it later through canvas.parent.
        GameObject camera = Harness.Make("Camera_UI", null, typeof(Camera));
        camera.GetComponent<Camera>().orthographic = true;
        return Harness.Make("Canvas_UI", camera.transform, typeof(RectTransform)).transform;
    }

    static PointerEventData Pointer(float x, float y) { return Harness.Pointer(new Vector2(x, y)); }

    [Fact]
    public void AButtonGrowsWhilePressedClicksAndSnapsBackAfterADrag()
    {
        using Harness game = new Harness();
        game.Start();
        Transform canvas = Canvas();
        RectTransform top = Harness.Make("Top", canvas, typeof(RectTransform)).GetComponent<RectTransform>();
        // Woken takes field name and value pairs. Here dragging is on and top is the parent the
        // button moves under while it is dragged.
        CUIBaseButton button = Harness.Woken<CUIBaseButton>("Button", canvas, ("_canDrag", true), ("moveParent", top));
        EventTrigger trigger = button.GetComponent<EventTrigger>();
        int clicks = 0;
        button.onClick = b => clicks++;

        // Holding the press for 0.5 s grows the button to 1.2. Releasing and clicking brings it
        // back to 1 and runs onClick once.
        trigger.OnPointerDown(Pointer(0, 0));
        Harness.Run(0.5f);
        Assert.Equal(1.2f, button.transform.localScale.x, 3);
        trigger.OnPointerUp(Pointer(0, 0));
        trigger.OnPointerClick(Pointer(0, 0));
        Harness.Run(0.5f);
        Assert.Equal(1f, button.transform.localScale.x, 3);
        Assert.Equal(1, clicks);

        trigger.OnPointerDown(Pointer(0, 0));
        // While dragged, the button sits under top at the camera's world point for the pointer,
        // here (900, 500). Ending the drag puts it back under canvas, and within 1 s it is back at
        // anchored position zero.
        trigger.OnBeginDrag(Pointer(0, 0));
        Assert.Same(top, button.transform.parent);
        trigger.OnDrag(Pointer(900, 500));
        Vector3 dragged = canvas.parent.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(900, 500, 0));
        Assert.Equal(dragged, button.transform.position);
        trigger.OnEndDrag(Pointer(900, 500));
        Assert.Same(canvas, button.transform.parent);
        Harness.Run(1f);
        Assert.Equal(Vector2.zero, button.GetComponent<RectTransform>().anchoredPosition);
    }

    /// <summary>A button that stops its own drag, as the scenes' drag buttons do.</summary>
    public class StoppingButton : CUIBaseButton
    {
        /// <summary>
        /// Calls stopDrag from the test so that a drag can be cut off part way.
        /// </summary>
        public void Stop() { stopDrag(false, true); }
    }

    [Fact]
    public void AStoppedDragReturnsTheButtonAtOnceAndDraggingComesBackOnTheNextRelease()
    {
        using Harness game = new Harness();
        game.Start();
        Transform canvas = Canvas();
        StoppingButton button = Harness.Woken<StoppingButton>("Button", canvas, ("_canDrag", true));
        EventTrigger trigger = button.GetComponent<EventTrigger>();

        trigger.OnPointerDown(Pointer(0, 0));
        trigger.OnBeginDrag(Pointer(0, 0));
        trigger.OnDrag(Pointer(900, 500));
        // Stopping mid-drag turns canDrag off and returns the button to anchored zero within 0.1
        // s, with no later drift.
        button.Stop();
        Harness.Run(0.1f);
        Assert.False(button.canDrag);
        Assert.Equal(Vector2.zero, button.GetComponent<RectTransform>().anchoredPosition);
        Harness.Run(1f);
        Assert.Equal(Vector2.zero, button.GetComponent<RectTransform>().anchoredPosition);

        // The next release turns canDrag back on.
        trigger.OnPointerUp(Pointer(0, 0));
        Harness.Run(0.1f);
        Assert.True(button.canDrag);

        // Dragging turned off while a stop waits stays off after the next release.
        button.Stop();
        button.canDrag = false;
        Harness.Run(0.1f);
        trigger.OnPointerUp(Pointer(0, 0));
        Harness.Run(0.1f);
        Assert.False(button.canDrag);
    }

    [Fact]
    public void ADragToolFollowsThePointerAndGoesBackToItsSlotWhenDroppedOffTarget()
    {
        using Harness game = new Harness();
        game.Start();
        Transform canvas = Canvas();
        Transform slot = Harness.Make("Slot", canvas, typeof(RectTransform)).transform;
        Transform top = Harness.Make("Top", canvas, typeof(RectTransform)).transform;
        Transform target = Harness.Make("Mouth", canvas, typeof(RectTransform)).transform;
        target.localPosition = new Vector3(300, 0, 0);
        GameObject shadow = Harness.Make("Shadow", canvas, typeof(Image));
        // The target sits at x 300 and the check limit is small, so a drop at screen (100, 600)
        // counts as off target.
        ClinicThermometerView tool = Harness.Woken<ClinicThermometerView>("Thermometer", slot,
            ("fillImage", Harness.Make("Fill", canvas, typeof(Image)).GetComponent<Image>()), ("checkTrans", target),
            ("metalUI", Harness.Make("Metal", canvas)), ("shadowImage", shadow), ("tipImage", Harness.Make("Tip", canvas)),
            ("moveParent", top), ("toScale", Vector3.one * 1.5f), ("toAngle", new Vector3(0, 0, 30)), ("checkLimitLenght", 0.01f));
        List<bool> inUse = Harness.Record(Harness.Get<GameData>().clinicToolInUseSignal);

        // Pressing applies toScale (1.5) at once. Beginning the drag moves the tool under top,
        // turns it to 30 degrees and hides the shadow.
        tool.OnPointerDown(Pointer(0, 0));
        Assert.Equal(1.5f, tool.transform.localScale.x);
        tool.OnBeginDrag(Pointer(0, 0));
        Assert.Same(top, tool.transform.parent);
        Assert.Equal(30f, tool.transform.localEulerAngles.z, 3);
        Assert.False(shadow.activeSelf);
        tool.OnDrag(Pointer(100, 600));
        Assert.Equal(canvas.parent.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(100, 600, 0)), tool.transform.position);
        tool.OnEndDrag(Pointer(100, 600));
        tool.OnPointerUp(Pointer(100, 600));

        // After the release the tool is back in its slot at zero position, unit scale and no turn,
        // with the shadow shown. The in-use signal recorded true and then false.
        Assert.Same(slot, tool.transform.parent);
        Assert.Equal(Vector3.zero, tool.transform.localPosition);
        Assert.Equal(Vector3.one, tool.transform.localScale);
        Assert.Equal(0f, tool.transform.localEulerAngles.z, 3);
        Assert.True(shadow.activeSelf);
        Assert.Equal(new[] { true, false }, inUse);
    }

    [Fact]
    public void APopupScalesInThroughTheModalityManagerAndClosesWhenItGoes()
    {
        using Harness game = new Harness();
        Harness.Prefab("Bedroom/SingPrompt", typeof(SingPromptControl));
        game.Start();
        // Adding the handle builds the prompt from the prefab at scale zero, and it reaches scale
        // 1 in 0.5 s.
        IModalHandle handle = Harness.Get<IModalityManager>().Add(new AppModalHandle("Bedroom/SingPrompt", IModalMaskType.NonMasked), true);
        int closed = 0;
        handle.CloseCompleteEvent += h => closed++;
        SingPromptControl prompt = handle.Parent.GetComponent<SingPromptControl>();
        Assert.Equal(Vector3.zero, prompt.transform.localScale);
        Harness.Run(0.5f);
        Assert.Equal(1f, prompt.transform.localScale.x, 3);

        // Half a second after the close click, the close-complete event has fired once, the prompt
        // is destroyed and BedRoomData records that the prompt has been seen.
        prompt.onCloseClick();
        Harness.Run(0.5f);
        Assert.Equal(1, closed);
        Assert.True(prompt == null);
        Assert.True(BedRoomData.Instance.hasKnowSingPrompt);
    }

    [Fact]
    public void TheTipHandRepeatsItsRouteThenReportsAndHidesOnRequest()
    {
        using Harness game = new Harness();
        game.Start();
        FeedTipHandView hand = Harness.Woken<FeedTipHandView>("Hand", null);
        GameData data = Harness.Get<GameData>();
        List<int> finished = Harness.Record(data.feedTipHandFinishedSignal);
        Vector3 from = new Vector3(1, 0, 0), to = new Vector3(4, 0, 0);

        // A dispatch with 1 leaves this hand at scale zero, while 0 shows it at unit scale.
        data.showFeedTipHandSignal.Dispatch(1, false, new[] { from, to });
        Assert.Equal(Vector3.zero, hand.transform.localScale);
        data.showFeedTipHandSignal.Dispatch(0, false, new[] { from, to });
        Assert.Equal(Vector3.one, hand.transform.localScale);
        Harness.Run(0.5f);
        // Half a second in, the hand is between x 2 and 3 on its way from 1 to 4. By 3.1 s it has
        // finished its repeats, reported 0 once and gone back to scale zero.
        Assert.InRange(hand.transform.position.x, 2f, 3f);
        Harness.Run(2.6f);
        Assert.Equal(new[] { 0 }, finished);
        Assert.Equal(Vector3.zero, hand.transform.localScale);

        data.showFeedTipHandSignal.Dispatch(0, false, new[] { from, to });
        Harness.Run(0.5f);
        // Hiding mid-route hides the hand, and the finished signal does not fire a second time.
        data.hideFeedTipHandSignal.Dispatch(0);
        Harness.Run(3f);
        Assert.Equal(Vector3.zero, hand.transform.localScale);
        Assert.Single(finished);
    }

    [Fact]
    public void TheMoodDrainsRisesAndTellsWhenItCrossesHalfFillsAndEmpties()
    {
        using Harness game = new Harness();
        game.Start();
        GameData data = Harness.Get<GameData>();
        // Mood starts at 0.5. Ten seconds of auto reduce bring it to 0.4, about 0.01 a second, and
        // crossing below half fires once.
        Assert.Equal(0.5f, data.curMoodValue);
        System.Func<int> good = Harness.Count(data.MoodGoodSignal), bad = Harness.Count(data.MoodBadSignal);
        System.Func<int> below = Harness.Count(data.moodValueBelowHalfSignal), upon = Harness.Count(data.moodValueUponHalfSignal);

        data.EnableMoodAutoReduceSignal.Dispatch(true);
        Harness.Run(10f);
        Assert.Equal(0.4f, data.curMoodValue, 2);
        Assert.Equal(1, below());
        // Adding 0.7 to 0.4 takes mood straight to 1, not 1.1. The above-half and good signals
        // each fire once.
        data.StartMoodAddSignal.Dispatch(0.7f);
        Assert.Equal(1f, data.curMoodValue);
        Assert.Equal((1, 1), (upon(), good()));
        // With a reduce running and the value set to 0.005, mood reaches 0 within 1 s. That gives
        // a second below-half signal and the first bad signal.
        data.StartMoodReduceSignal.Dispatch(0.99f);
        data.SetMoodValueSignal.Dispatch(0.005f);
        Harness.Run(1f);
        Assert.Equal(0f, data.curMoodValue);
        Assert.Equal((2, 1), (below(), bad()));

        // Once the earlier change is stopped, adding 0.2 over 5 s lifts mood from 0 to 0.2.
        data.StopMoodChangeSignal.Dispatch();
        data.StartMoodAddSignal.Dispatch(0.2f);
        Harness.Run(5f);
        Assert.Equal(0.2f, data.curMoodValue, 3);
        // Ending the scene puts mood back to 0.5 and turns auto reduce off.
        data.endSceneSignal.Dispatch(GameSceneID.Map);
        Assert.Equal(0.5f, data.curMoodValue);
        Assert.False(data.isProcessingAutoReduce);
    }
}
