using System.Collections.Generic;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class HelperBehaviourTests
{
    [Fact]
    public void AnEffectDestroysItselfAfterItsLifeOrWhenALevelLoads()
    {
        using Harness game = new Harness();
        game.Start();
        // Uses its default lifeTime, which these checks place between 0.5 and 1.1 seconds.
        AutoDestroySelfTool shortLived = Harness.Make("Effect", null, typeof(AutoDestroySelfTool)).GetComponent<AutoDestroySelfTool>();
        // A lifeTime of 100 seconds means only the level load below can remove it.
        AutoDestroySelfTool longLived = Harness.Woken<AutoDestroySelfTool>("Sparkle", null, ("lifeTime", 100f));
        Harness.Run(0.5f);
        // Unity's overloaded == reports a destroyed object as null, so == null is used rather than
        // Assert.Null.
        Assert.False(shortLived == null);
        Harness.Run(0.6f);
        Assert.True(shortLived == null);
        Assert.False(longLived == null);

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Store);
        Harness.Run(0.1f);
        Assert.True(longLived == null);
    }

    [Fact]
    public void ADelayedButtonPopsInAndAPingPongItemPulses()
    {
        using Harness game = new Harness();
        game.Start();
        GameObject holder = Harness.Make("VButton", null);
        // enableTime is 1 second. At 1.1 s the child is at full scale while the holder is still
        // popping in, and 0.5 s later the holder reaches 1.
        GameObject child = Harness.Woken<AutoEnableUIController>("Enable", holder.transform, ("enableTime", 1f)).gameObject;

        Harness.Run(1.1f);
        Assert.Equal(Vector3.one, child.transform.localScale);
        Assert.InRange(holder.transform.localScale.x, 0.01f, 0.99f);
        Harness.Run(0.5f);
        Assert.Equal(1f, holder.transform.localScale.x, 2);

        Transform pulse = Harness.Make("FullVersion", null, typeof(AutoScalePingpongController)).transform;
        Harness.Run(0.5f);
        // With its default settings the pulse is at 0.9 after 0.5 s, at 1 after 1.4 s, and back at
        // 0.9 after 2.4 s.
        Assert.Equal(0.9f, pulse.localScale.x, 2);
        Harness.Run(0.9f);
        Assert.Equal(1f, pulse.localScale.x, 1);
        Harness.Run(1f);
        Assert.Equal(0.9f, pulse.localScale.x, 1);
    }

    [Fact]
    public void TheDragThresholdFollowsTheScreenDensityAndParticlesStopThenGo()
    {
        using Harness game = new Harness();
        game.Start();
        EventSystem events = Harness.Make("EventSystem", null, typeof(EventSystem)).GetComponent<EventSystem>();
        Harness.Make("Threshold", null, typeof(AutoSetPixelDragThreshold));
        GameObject effect = Harness.Make("Confetti", null);
        ParticleSystem particles = Harness.Make("Burst", effect.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        effect.AddComponent<AutoStopAndDestoryParticle>();

        Harness.Run(0.1f);
        // This is half a centimetre in pixels: dpi / 2.54 is pixels per centimetre. For example,
        // 254 dpi gives 100 px/cm, so the threshold is 50. The cast truncates.
        Assert.Equal((int)(0.5f * Screen.dpi / 2.54f), events.pixelDragThreshold);
        Assert.True(particles.isPlaying);
        // The particles have stopped by 3.1 s, but the object is only destroyed by 5.1 s.
        Harness.Run(3f);
        Assert.False(particles.isPlaying);
        Assert.False(effect == null);
        Harness.Run(2f);
        Assert.True(effect == null);
    }

    [Fact]
    public void AnimationControllersMoveOnAfterTheirLoopsAndPickAStandbyPose()
    {
        using Harness game = new Harness();
        // No game.Start here, because the state machine callbacks are called directly.
        Animator animator = Harness.Make("Baby", null, typeof(Animator)).GetComponent<Animator>();
        // random = false makes the next animation always the first entry of nextAnimation.
        LimitLoopAnimationController limit = new LimitLoopAnimationController { nextAnimation = new[] { "common_happy" }, loopTimes = 2, loopAniName = "common_cry", random = false };
        // normalizedTime counts played loops. 1.5 is below loopTimes 2, so the cry keeps playing;
        // 2 reaches it and hands over to common_happy.
        animator.Play("common_cry", 0, 1.5f);
        limit.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(Harness.Plays(animator, "common_cry"));
        animator.Play("common_cry", 0, 2f);
        limit.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(Harness.Plays(animator, "common_happy"));

        StandByRandomAnimationController standby = new StandByRandomAnimationController();
        List<bool> headArea = Harness.Record(ParkData.Instance.showParkHitHeadArea);
        animator.Play("common_standby", 0, 0f);
        standby.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Equal(new[] { true }, headArea);
        // A normalizedTime of 3 ends the standby, and the new state starts from 0.
        animator.Play("common_standby", 0, 3f);
        standby.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(Harness.Plays(animator, "common_standby"));
        Assert.Equal(0f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        // ParkData.Instance is static, so the recording listener is removed before later tests
        // run.
        ParkData.Instance.showParkHitHeadArea.RemoveAllListeners();
    }
}
