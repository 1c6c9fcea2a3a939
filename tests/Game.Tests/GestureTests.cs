using System.Collections.Generic;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

public class GestureTests
{
    [Fact]
    public void TheRecognizersMessagesReachTheGestureSignalsBeforeAndAfterASceneSwitch()
    {
        using Harness game = new Harness();
        GameRoot root = game.Start();
        List<DragGesture> drags = Harness.Record(Harness.Get<DragGestureSignal>());
        List<TapGesture> taps = Harness.Record(Harness.Get<TapGestureSignal>());
        List<SwipeGesture> swipes = Harness.Record(Harness.Get<SwipeGestureSignal>());
        DragGesture drag = new DragGesture { Phase = ContinuousGesturePhase.Started, Position = new Vector2(10, 20) };
        TapGesture tap = new TapGesture { Position = new Vector2(5, 5) };
        SwipeGesture swipe = new SwipeGesture { Direction = FingerGestures.SwipeDirection.Down };

        // DontRequireReceiver keeps BroadcastMessage from raising an error when no component
        // handles the message. Each signal must record exactly the object that was sent.
        root.gameObject.BroadcastMessage("OnDrag", drag, SendMessageOptions.DontRequireReceiver);
        root.gameObject.BroadcastMessage("OnTap", tap, SendMessageOptions.DontRequireReceiver);
        root.gameObject.BroadcastMessage("OnSwipe", swipe, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(new[] { drag }, drags);
        Assert.Equal(new[] { tap }, taps);
        Assert.Equal(new[] { swipe }, swipes);

        // Running for two seconds lets the switch to the map finish. After that, each message must
        // be recorded exactly once more: the receivers outlive the switch and are not duplicated
        // by it.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        root.gameObject.BroadcastMessage("OnDrag", drag, SendMessageOptions.DontRequireReceiver);
        root.gameObject.BroadcastMessage("OnTap", tap, SendMessageOptions.DontRequireReceiver);
        root.gameObject.BroadcastMessage("OnSwipe", swipe, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(2, drags.Count);
        Assert.Equal(2, taps.Count);
        Assert.Equal(2, swipes.Count);
    }
}
