using System.Globalization;
using System.Linq;
using Xunit;

// The engine stand-in is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the stage as the start does and drives it with the start's commands.
/// </summary>
public class JobTests
{
    private const string Game = "call GameManager KaGameManager ";
    private const string Support = "call CanvasStack CanvasStackManagerSupport ";
    private const string HuntState = "Avatar AvatarNavMesh HuntState.Value";
    private const string HuntValue = "GameManager KaGameManager HuntValue.Value";
    private const string AvatarHealth = "Avatar Health CurrentHealth.CurrentValue";
    private const string AvatarStates = "Avatar Animator States";
    private const string Stack = "CanvasStack CanvasStackManager _stack";

    public JobTests() => Host.Start();

    private static void Run(params string[] lines)
    {
        foreach (var line in lines) Assert.Equal("", Host.Run(line));
    }

    private static string Get(string what) => Host.Run("get " + what).Split(" = ", 2)[1];

    private static float Number(string what) => float.Parse(Get(what), CultureInfo.InvariantCulture);

    private static string Active(string path) => Get(path + " GameObject activeSelf");

    private static void StartHunt() => Run("wait 0.5", Game + "GameStart", Game + "AddHunt 10", "wait 5.1");

    [Fact]
    public void TitleGameStartAndEscMenu()
    {
        Run("wait 0.6", Game + "OpenESC", "wait 0.6");
        Assert.Equal(("1", "0", "Event", "True"), (Get("GameManager/TitleCanvas CanvasGroup alpha"),
            Get("GameManager/EscMenu CanvasGroup alpha"), Get("Ka KaMoveController _state"), Get("- Cursor visible")));

        Run(Game + "GameStart", "wait 0.6");
        Assert.Equal(("0", "1", "20", "Play", "Locked"), (Get("GameManager/TitleCanvas CanvasGroup alpha"),
            Get("GameManager/GameCanvas CanvasGroup alpha"), Get("TPSVCam CinemachineVirtualCamera m_Priority"),
            Get("Ka KaMoveController _state"), Get("- Cursor lockState")));

        Run("key Escape", "wait 0.6");
        Assert.Equal(("1", "None"), (Get("GameManager/EscMenu CanvasGroup alpha"), Get("- Cursor lockState")));
        Run("key Escape", "wait 0.6");
        Assert.Equal("0", Get("GameManager/EscMenu CanvasGroup alpha"));
    }

    [Fact]
    public void BloodAndDangerGauges()
    {
        Run(Game + "LoopStart", "wait 1");
        Assert.Equal("0", Get(HuntValue));

        Run(Game + "GameStart", Game + "LoopStart", "wait 0.2");
        Assert.Equal("[0, 0], [1, 100], [2, 0]", Get("Avatar/Head/Face SkinnedMeshRenderer _weights"));
        Assert.NotEqual("1.1", Get("Avatar/Spine Transform localPosition.y"));
        Run("wait 1.8");
        Assert.Equal(("吸血した血液：3.0 ml", "0.2", "[1, Small]"), (Get("GameManager/GameCanvas/BloodText TextMeshProUGUI text"),
            Get("GameManager/GameCanvas/HuntSlider Slider value"), Get(AvatarStates)));

        Run(Game + "LoopEnd", "wait 1");
        Assert.Equal(("3", "2"), (Get("GameManager KaGameManager SuckValue.Value"), Get(HuntValue)));
        Assert.Equal("[0, 100], [1, 100], [2, 0]", Get("Avatar/Head/Face SkinnedMeshRenderer _weights"));
    }

    [Fact]
    public void DangerGrowsInSightDecaysAfterDelayAndIgnoresImmuneMode()
    {
        Run(Game + "GameStart", "touch ReturnPlane Ka", "wait 2");
        Assert.Equal(2, Number(HuntValue), 1);

        Run("touch DeadPlane Ka", "wait 2.9");
        Assert.Equal(2, Number(HuntValue), 1);
        Run("wait 1.1");
        Assert.Equal(1, Number(HuntValue), 1);

        Run(Game + "EnableHuntImmune", Game + "AddHunt 50");
        Assert.Equal(("50", "False"), (Get(HuntValue), Get("GameManager KaGameManager IsHuntMax")));
        Run(Game + "DisableHuntImmune");
        Assert.Equal(("0", "10"), (Get(HuntValue), Get("GameManager KaGameManager HuntMaxValue")));
    }

    [Fact]
    public void GoalAndClearPlayOnceAndOnlyTheFirstEndCounts()
    {
        Run(Game + "GoalLoading", Game + "GoalLoading", Game + "GameClear", Game + "GameClear", Game + "GameOver");
        Assert.Equal(("True", "1", "1", "True"), (Active("Goal"), Get("GameManager/GoalTimeline PlayableDirector PlayCount"),
            Get("GameManager/ClearTimeline PlayableDirector PlayCount"), Active("Ka")));
    }

    [Fact]
    public void GameOverAndTimelineSignalsLoadScenes()
    {
        Run(Game + "GameStart", Game + "LoopStart", "wait 1", Game + "GameOver");
        Assert.Equal("False", Active("Ka"));
        Run("wait 1.1");
        Assert.Equal(("True", "0", "Event"), (Active("Ka"), Get("GameManager KaGameManager SuckValue.Value"), Get("Ka KaMoveController _state")));

        Run(Game + "GameStart", Game + "LoopStart", "wait 1", "call GameManager TimelineSignal SendTrue SceneLoad_Retry", "wait 1.1");
        Assert.Equal("0", Get("GameManager KaGameManager SuckValue.Value"));

        Run("call GameManager TimelineSignal SendTrue SceneLoad_Menu", "wait 1.1");
        Assert.Equal("Menu", Get("- SceneManager _active.name"));
        Assert.StartsWith("cannot do", Host.Run("get GameManager GameObject name"));
    }

    [Fact]
    public void AvatarHuntsAndAttacksOnCooldown()
    {
        Run("wait 0.5", Game + "GameStart", Game + "AddHunt 10", "wait 3");
        Assert.Equal(("1", "(0.00, 0.00, 5.00)", "(0.00, 1.50, 8.00)"), (Get("Fader/Screen CanvasGroup alpha"),
            Get("Avatar Transform position"), Get("Ka Transform position")));
        Assert.True(Number(HuntValue) < 1);

        Run("wait 2.1");
        Assert.Equal(("Hunt", "True", "False", "1", "[0, 0], [1, 0], [2, 100]"), (Get(HuntState), Active("Avatar/TargetPoints/Chest"),
            Get("Avatar/Body MeshCollider enabled"), Get("GameManager/HuntStartCanvas CanvasGroup alpha"),
            Get("Avatar/Head/Face SkinnedMeshRenderer _weights")));
        Assert.NotEqual(Active("Avatar/Cameras/FaceCam1"), Active("Avatar/Cameras/FaceCam2"));

        Run("wait 3.8");
        Assert.Equal(("Hunt", "(0.00, 0.00, 7.00)"), (Get(HuntState), Get("Avatar Transform position")));
        Run("wait 0.3");
        Assert.Equal(("Attack", "True", "AttackSE", "AttackVoice"), (Get(HuntState), Active("Avatar/Hand"),
            Get("AudioManager AudioSource Played"), Get("Avatar AudioSource Played")));
        Assert.Equal("AttackEffect(Clone)", Host.Find("AttackEffect(Clone)").name);

        Run("wait 4");
        Assert.Equal(("Hunt", "False"), (Get(HuntState), Active("Avatar/Hand")));
        Run("call Avatar AvatarNavMesh SetOFFMode", "wait 0.1");
        Assert.Equal(("Off", "False", "True", "False", "False"), (Get(HuntState), Active("Avatar/TargetPoints/Chest"),
            Get("Avatar/Body MeshCollider enabled"), Active("Avatar/Cameras/FaceCam1"), Active("Avatar/Cameras/FaceCam2")));
    }

    [Fact]
    public void AvatarDoesNotAttackOutOfRange()
    {
        StartHunt();
        Run("axis Horizontal 1", "wait 6");
        Assert.Equal("Hunt", Get(HuntState));
        Run("axis Horizontal 0", "wait 6");
        Assert.NotEqual("Hunt", Get(HuntState));
    }

    [Fact]
    public void HandHitsKaUntilGameOver()
    {
        StartHunt();
        Run("wait 4.1", "touch Avatar/Hand Ka", "wait 0.1");
        Assert.Equal(("2", "True", "False", "AttackSE, KaDamageSE"), (Get("Ka Health CurrentHealth.CurrentValue"),
            Active("GameManager/GameCanvas/Icon2"), Active("GameManager/GameCanvas/Icon3"), Get("AudioManager AudioSource Played")));
        Assert.True(Number("Ka Transform position.z") < 7.9f);
        Assert.NotEqual("(0.00, 0.00, 0.00)", Get("Ka/Model Transform localEulerAngles"));

        Run("touch Avatar/Hand Ka", "touch Avatar/Hand Ka", "wait 1.6");
        Assert.Equal(("False", "0", "(0.00, 0.00, 0.00)"), (Active("Ka"), Get("Ka Health CurrentHealth.CurrentValue"), Get("Ka/Model Transform localEulerAngles")));
        Run("wait 4");
        Assert.Equal(("True", "3"), (Active("Ka"), Get("Ka Health CurrentHealth.CurrentValue")));
    }

    [Fact]
    public void TargetPointHitsDownTheAvatarAndTheFinisherEndsTheHunt()
    {
        StartHunt();
        Run("touch Avatar/TargetPoints/Chest Ka");
        Assert.Equal(("Damage", "2", "[0, DamageChest]"), (Get(HuntState), Get(AvatarHealth), Get(AvatarStates)));
        Run("wait 3.1");
        Assert.Equal(("Hunt", "HitSE", "DamageVoice"), (Get(HuntState), Get("AudioManager AudioSource Played"), Get("Avatar AudioSource Played")));

        Run("wait 4.2", "call Avatar AvatarDamageController Damage Avatar/TargetPoints/Hip", "wait 4");
        Assert.Equal(("Down", "1", "True"), (Get(HuntState), Get(AvatarHealth), Active("Avatar/TargetPoints/HipFinish")));

        Run("touch Avatar/TargetPoints/HipFinish Ka");
        Assert.Contains(Get(AvatarStates), new[] { "[0, Finish1]", "[0, Finish2]" });
        Run("wait 6");
        Assert.Equal(("Off", "False"), (Get(HuntState), Active("Avatar/TargetPoints/HipFinish")));
        Assert.Contains(Get(AvatarStates), new[] { "[0, PoseA]", "[0, PoseB]" });
    }

    [Theory]
    [InlineData("Enable", "1")]
    [InlineData("Disable", "0")]
    public void PermanentDownReturnsToDownWithOrWithoutFade(string fade, string darkest)
    {
        Run($"call Avatar AvatarDamageController {fade}PermanentDownModeFade", "call Avatar AvatarDamageController EnablePermanentDownMode");
        StartHunt();
        Run("touch Avatar/TargetPoints/Chest Ka", "wait 3.1", "touch Avatar/TargetPoints/Hip Ka", "wait 1.1", "touch Avatar/TargetPoints/HipFinish Ka");
        Assert.Equal(darkest, Enumerable.Range(0, 60).Select(_ => { Run("wait 0.1"); return Get("Fader/Screen CanvasGroup alpha"); }).Max());
        Assert.Equal(("Down", "True", "1"), (Get(HuntState), Active("Avatar/TargetPoints/HipFinish"), Get(AvatarHealth)));
    }

    [Fact]
    public void AttackStateSetsAttackIdAndResetsTheMotionTimer()
    {
        Run("wait 1", "call Avatar AvatarDamageController PreviewMotion Attack");
        Assert.Equal(("1", "0", "[0, Attack]"), (Get("Avatar Animator _integers.Values"), Get("Avatar AttackController MotionTimer"), Get(AvatarStates)));
        Run("call Avatar AvatarDamageController PreviewMotion Locomotion");
        Assert.Equal("0", Get("Avatar Animator _integers.Values"));
    }

    [Fact]
    public void CanvasStackPushesPopsAndFindsByName()
    {
        Run(Support + "OnSingletonPushCanvas CanvasStack/Menu", Support + "OnSingletonPushCanvas CanvasStack/Option",
            Support + "OnSerachNameCanvas Parent/Child", Support + "OnSerachNameCanvas Parent/Nothing", Support + "OnSerachNameCanvas Nothing");
        Assert.Equal(("Menu, Option, Child", "False", "True"), (Get(Stack), Get("CanvasStack/Menu Canvas enabled"), Get("CanvasStack/Option Canvas enabled")));
        Run(Support + "OnSerachNameCanvas Menu", Support + "OnSingletonPopToCanvas CanvasStack/Option", Support + "OnSingletonPopCanvas");
        Assert.Equal(("Menu", "True", "False"), (Get(Stack), Get("CanvasStack/Menu Canvas enabled"), Get("CanvasStack/Parent/Child Canvas enabled")));
        Run(Support + "OnSingletonPushCanvasManagedAdditive CanvasStack/Option", Support + "OnSingletonReplaceAllWith CanvasStack/Parent/Child");
        Assert.Equal(("Child", "False"), (Get(Stack), Get("CanvasStack/Menu Canvas enabled")));
        Run(Support + "OnSingletonClearAllCanvas");
        Assert.Equal(("", "False"), (Get(Stack), Get("CanvasStack/Parent/Child Canvas enabled")));
    }

    [Fact]
    public void PlanesAndSwappersMoveOnlyTheKa()
    {
        Run("touch DeadPlane SwapperA", "touch DeadPlane Ka");
        Assert.Equal(("(0.00, 1.40, -0.30)", "(5.00, 1.00, 0.00)"), (Get("Ka Transform position"), Get("SwapperA Transform position")));
        Run("touch ReturnPlane Ka");
        Assert.Equal("(0.00, 1.50, 2.00)", Get("Ka Transform position"));

        Run("touch SwapperA Ka");
        Assert.Equal(("(-5.00, 1.00, 0.00)", "(0.00, 1.50, 2.00)", "SwapSE"), (Get("Ka Transform position"),
            Get("SwapperB Transform position"), Get("SwapperA AudioSource Played")));
        Assert.NotNull(Host.Find("SwapEffect(Clone)"));
        Assert.StartsWith("no contact", Host.Run("touch SwapperB Ka"));
        Run("wait 1.1", "touch SwapperB Ka");
        Assert.Equal("(5.00, 1.00, 0.00)", Get("Ka Transform position"));
    }

    [Fact]
    public void StingNearTheNeckDamagesTheAvatarOncePerSpan()
    {
        Run("touch DeadPlane Ka", "wait 0.05");
        Assert.Equal(("2", "[1, Small]", "StingSE", "DamageVoice"), (Get(AvatarHealth), Get(AvatarStates),
            Get("AudioManager AudioSource Played"), Get("Avatar AudioSource Played")));
        Assert.NotNull(Host.Find("HitEffect(Clone)"));
        Run("wait 0.3");
        Assert.Equal("2", Get(AvatarHealth));
        Run("wait 0.3");
        Assert.Equal("1", Get(AvatarHealth));
    }

    [Fact]
    public void GameSpeedScalesTimeAndDelays()
    {
        var raised = 0f;
        GameSpeedChanger.OnSpeedChanged += speed => raised = speed;
        Run(Game + "GameStart", "call - GameSpeedChanger SetSpeed 2", "key Escape", "wait 0.3");
        Assert.Equal((2f, "2", "0.04", "1"), (raised, Get("- Time timeScale"), Get("- Time fixedDeltaTime"), Get("GameManager/EscMenu CanvasGroup alpha")));
        Run("call - GameSpeedChanger Pause", "key Escape", "wait 1");
        Assert.Equal(("0", "1"), (Get("- Time fixedDeltaTime"), Get("GameManager/EscMenu CanvasGroup alpha")));
        Run("call - GameSpeedChanger Reset");
        Assert.Equal(("1", "0.02"), (Get("- Time timeScale"), Get("- Time fixedDeltaTime")));
    }

    [Fact]
    public void ManipulatorUnlocksAfterClearAndSelectsWithHandleModes()
    {
        Run("key T", "wait 0.1", "click 960 540", "wait 0.1");
        Assert.Equal(("null", "null"), (Get("FloatingText TextMeshProUGUI text"), Get("Manipulator RuntimeManipulator _handle")));

        Run(Game + "GameClear", "key T", "wait 0.1", "click 960 540", "wait 0.1");
        Assert.Equal(("マニピュレーター: ON", "Box", "POSITION", "Hidden/SelectionOutline"), (Get("FloatingText TextMeshProUGUI text"),
            Get("Manipulator RuntimeManipulator _currentTarget"), Get("Manipulator RuntimeManipulator _handle.Type"), Get("Box Renderer sharedMaterials")));
        Run("key E", "wait 0.1");
        Assert.Equal("ROTATION", Get("Manipulator RuntimeManipulator _handle.Type"));
        Run("key R", "wait 0.1");
        Assert.Equal("SCALE", Get("Manipulator RuntimeManipulator _handle.Type"));
        Run("key W", "wait 0.1", "key T", "wait 0.1");
        Assert.Equal(("マニピュレーター: OFF", "", "POSITION", ""), (Get("FloatingText TextMeshProUGUI text"),
            Get("Box Renderer sharedMaterials"), Get("Manipulator RuntimeManipulator _currentMode"), Get("Manipulator TransformHandleManager _handles")));
    }

    [Fact]
    public void VCamManagerRaisesOneCamera()
    {
        Run("call VCamManager VCamManager SetSelectKeywordVCam TPS");
        Assert.Equal(("10", "0"), (Get("TPSVCam CinemachineVirtualCamera m_Priority"), Get("TitleVCam CinemachineVirtualCamera m_Priority")));
        Run("call VCamManager VCamManager SetVCam HuntStartVCam");
        Assert.Equal(("10", "0"), (Get("HuntStartVCam CinemachineVirtualCamera m_Priority"), Get("TPSVCam CinemachineVirtualCamera m_Priority")));
    }
}
