/*
 * Builds the Stage scene's objects once that scene has loaded. Go makes each object at a local
 * position, Add puts a component on it and fills its serialized fields by reflection through Set,
 * Group adds a CanvasGroup at a starting alpha, and Shape makes a face preset. Each object is made
 * before anything that refers to it, so AvatarNavMesh gets most of its fields only after the
 * insect exists, and its hunt start canvas only after the game manager's canvases exist. Names
 * such as voice names and start point ids are repeated across the objects that look each other up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using MsProject;
using TMPro;
using TransformHandles;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the Stage scene as the editor would have saved it: objects, components and their serialized fields.
/// "Menu" is an empty scene. Clips, prefabs and art are blank placeholders.
/// </summary>
public static class Stage
{
    public static void OnSceneLoaded(Scene scene)
    {
        // Any other scene, such as Menu, loads with nothing built.
        if (scene.name == "Stage") Build();
    }

    private static void Build()
    {
        var prefabs = Go("Prefabs");
        // With the parent inactive, the three effect objects under it stay inactive in the
        // hierarchy; they are handed on only as prefab fields.
        prefabs.SetActive(false);
        var attackEffect = Go("AttackEffect", prefabs);
        var hitEffect = Go("HitEffect", prefabs);
        var swapEffect = Go("SwapEffect", prefabs);

        var mainCamera = Go("Main Camera", null, new(0, 1.6f, -6));
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        var brain = mainCamera.AddComponent<CinemachineBrain>();
        var titleVCam = Go("TitleVCam").AddComponent<CinemachineVirtualCamera>();
        var tpsVCam = Go("TPSVCam").AddComponent<CinemachineVirtualCamera>();
        var huntStartVCam = Go("HuntStartVCam").AddComponent<CinemachineVirtualCamera>();
        // Only the Title and TPS cameras are keyed here; the hunt start camera goes to
        // AvatarNavMesh instead.
        Add<VCamManager>(Go("VCamManager"), "_keyCameras", new List<VCamManager.VcamInfo>
        {
            new() { Key = "Title", VCam = titleVCam },
            new() { Key = "TPS", VCam = tpsVCam },
        });

        var fader = Go("Fader");
        // Alpha 0 means the fade screen starts clear.
        Add<CanvasFader>(fader, "_canvasGroup", Group(Go("Screen", fader), 0));
        // On a reload this copy destroys itself and the kept FadeManager goes on.
        var fadeManager = Go("FadeManager");
        Add<FadeManager>(fadeManager, "_canvasGroup", Group(Go("Screen", fadeManager), 0));
        var seSource = Go("AudioManager").AddComponent<AudioSource>();
        Add<AudioManager>(seSource.gameObject, "_seSource", seSource);
        var floatingText = Go("FloatingText");
        Add<FloatingTextDisplay>(floatingText, "_text", floatingText.AddComponent<TextMeshProUGUI>(), "_canvasGroup", Group(floatingText, 0));
        var canvasStack = Go("CanvasStack");
        canvasStack.AddComponent<CanvasStackManager>();
        canvasStack.AddComponent<CanvasStackManagerSupport>();
        // Every stack canvas starts disabled; Child sits under Parent and is reached through
        // transform.Find.
        foreach (var name in new[] { "Menu", "Option", "Parent" }) Go(name, canvasStack).AddComponent<Canvas>().enabled = false;
        Go("Child", canvasStack.transform.Find("Parent").gameObject).AddComponent<Canvas>().enabled = false;

        // The avatar: the unit that the insect sucks, and that hunts it.
        var avatar = Go("Avatar");
        var head = Go("Head", avatar, new(0, 1.6f, 0));
        var neck = Go("Neck", avatar, new(0, 1.4f, 0));
        var spine = Go("Spine", avatar, new(0, 1.1f, 0));
        var hand = Go("Hand", avatar, new(0.3f, 1.2f, 0.4f));
        hand.AddComponent<Collider>();
        hand.AddComponent<KaHitCollider>();
        // The hand and its hit collider start inactive; the hand is listed later in
        // AvatarNavMesh's active colliders.
        hand.SetActive(false);
        var bodyCollider = Go("Body", avatar).AddComponent<MeshCollider>();
        var face = Go("Face", head).AddComponent<SkinnedMeshRenderer>();
        // These blend shape names are the ones the face presets below refer to.
        face.sharedMesh = new Mesh { blendShapeNames = { "Smile", "Pain", "Surprise" } };
        var animator = avatar.AddComponent<Animator>();
        animator.AddBehaviour("Attack", new AttackState { IsSetEnterID = true, EnterID = 1, IsSetExitID = true, ExitID = 0 });
        avatar.AddComponent<AttackController>();
        var voiceSource = avatar.AddComponent<AudioSource>();
        var health = avatar.AddComponent<Health>();
        var unitMotion = Add<UnitMotion>(avatar, "_animator", animator);
        // Add returns the component it added, so the face, voice and shake parts are put on the
        // avatar and handed to CharacterInfo in one expression. The default faces are a blank
        // preset, Smile, Surprise, and Smile with Pain together. The voice names Attack, Damage
        // and Finish are the ones the damage controller, the sting and AvatarNavMesh ask for.
        var characterInfo = Add<CharacterInfo>(avatar,
            "_unitShape", Add<UnitShape>(avatar, "_faceRenderer", face, "_damageShape", Shape("Pain"),
                "_defaultFaces", new List<ScriptableShapeKeywordData> { Shape(), Shape("Smile"), Shape("Surprise"), Shape("Smile", "Pain") }),
            "_unitVoice", Add<UnitVoice>(avatar, "_audioSource", voiceSource, "_voices", new[] { "Attack", "Damage", "Finish" }
                .Select(n => new UnitVoice.Voice { Name = n, Clip = new AudioClip { name = n + "Voice" } }).ToList()),
            "_normalShakeManager", Add<NormalShakeManager>(avatar, "_bones", new List<Transform> { spine.transform }));
        var unit = Add<UnitComponentBase>(avatar, "_animator", animator, "_characterInfo", characterInfo, "_health", health, "_unitMotion", unitMotion);
        Add<PlayerManager>(Go("PlayerManager"), "_playerComponentBase", unit);
        Add<PlayerDamageController>(avatar, "_unitComponent", unit);
        // Only Head and Neck are mapped; the sting below aims at Neck within 0.5.
        Add<PlayerHBody>(avatar, "_hBodys", new Dictionary<EHBodyType, Transform> { [EHBodyType.Head] = head.transform, [EHBodyType.Neck] = neck.transform });
        var mover = avatar.AddComponent<KaTargetMover>();
        var vision = Add<KaVisionHuntGauge>(avatar, "_eye", head.transform);
        var poses = Add<AvatarPoseController>(avatar, "_animator", animator, "_poseStateNames", new List<string> { "PoseA", "PoseB" });
        var cameras = Go("Cameras", avatar);
        var faceCameras = new[] { "FaceCam1", "FaceCam2" }.Select(n => Go(n, cameras).AddComponent<CinemachineVirtualCamera>()).ToList();
        // Both face cameras start inactive, and CameraGroup makes one of them live at random.
        faceCameras.ForEach(c => c.gameObject.SetActive(false));
        var cameraGroup = Add<CameraGroup>(avatar, "_faceCameras", faceCameras);
        var navMesh = avatar.AddComponent<AvatarNavMesh>();
        // Finish1 keeps the default ReturnDelayOverride of -1 and so uses the controller's own
        // delay; Finish2 returns after 1.
        var damage = Add<AvatarDamageController>(avatar, "_unitComponent", unit, "_avatarNavMesh", navMesh, "_avatarPoseController", poses,
            "_hitDamageSE", new AudioClip { name = "HitSE" }, "_hitDamageVoiceName", "Damage",
            "_finishDamageSE", new AudioClip { name = "FinishSE" }, "_finishDamageVoiceName", "Finish",
            "_finishMoves", new List<FinishMoveEntry> { new() { MotionName = "Finish1" }, new() { MotionName = "Finish2", ReturnDelayOverride = 1 } });
        var targetPoints = Go("TargetPoints", avatar).AddComponent<KaAvatarTargetPoints>();
        // For each part, a finish point and a target point are made at the part's height, with the
        // finish point 0.1 further forward and both inactive: Chest sits at 1.3 and names its
        // states DamageChest and DownChest.
        foreach (var (part, y) in new[] { ("Chest", 1.3f), ("Hip", 0.9f) })
        {
            var finish = Go(part + "Finish", targetPoints.gameObject, new(0, y, 0.3f));
            finish.AddComponent<Collider>();
            // The finish point is made first so that the target point can refer to it.
            var finishPoint = Add<KaFinishPoint>(finish, "_avatarDamageController", damage);
            finish.SetActive(false);
            var point = Go(part, targetPoints.gameObject, new(0, y, 0.2f));
            point.AddComponent<Collider>();
            Add<KaAvatarTargetPoint>(point, "_damageStateName", "Damage" + part, "_downStateName", "Down" + part, "_finishPoint", finishPoint);
            point.SetActive(false);
        }

        // The insect that the player flies.
        var ka = Go("Ka", null, new(0, 1.5f, -3));
        ka.tag = "Player";
        ka.AddComponent<Collider>();
        var body = ka.AddComponent<Rigidbody>();
        // KaMoveController starts in its Event state, so the insect does not steer until it is set
        // to Play.
        var kaMove = Add<KaMoveController>(ka, "_rigidbody", body);
        var kaHealth = ka.AddComponent<Health>();
        var kaAttack = ka.AddComponent<KaAttackController>();
        Add<DistanceHit>(Go("Sting", ka), "_targets", new List<DistanceHit.HBodyEntry> { new() { HBodyType = EHBodyType.Neck, Distance = 0.5f } },
            "_hitEffect", hitEffect, "_clipData", Set(new ScriptableClipData(), "_clip", new AudioClip { name = "StingSE" }), "_voiceKeyword", "Damage");
        var faceIK = Add<KaTargetFaceIK>(avatar, "_headBone", head.transform, "_target", ka.transform);

        // Filled only now because it needs the insect, its attack controller and the face IK; the
        // start point ids match the two StageStartPoint ids and the stage settings.
        Set(navMesh, "_unitComponent", unit, "_avatarDamageController", damage, "_target", ka.transform, "_animator", animator, "_mover", mover,
            "_faceIK", faceIK, "_visionGauge", vision, "_huntTargetPoints", targetPoints,
            "_huntStartVcam", huntStartVCam, "_huntStartShape", Shape("Surprise"), "_ka", ka, "_avatarStartPointId", "AvatarHunt",
            "_kaStartPointId", "KaHunt", "_poseController", poses, "_kaAttackController", kaAttack, "_activeColliders", new List<GameObject> { hand },
            "_meshColliders", new List<MeshCollider> { bodyCollider }, "_cameraGroup", cameraGroup, "_attackPrefab", attackEffect,
            "_attackPoint", hand.transform, "_attackSE", new AudioClip { name = "AttackSE" }, "_attackVoiceName", "Attack");

        // The game flow and its screens.
        var manager = Go("GameManager");
        var gameCanvas = Go("GameCanvas", manager);
        // Three health icons, as many as Health's default maximum of 3.
        var icons = new[] { "Icon1", "Icon2", "Icon3" }.Select(n => Go(n, gameCanvas)).ToList();
        Add<KaDamageController>(ka, "_health", kaHealth, "_healthImages", icons, "_moveController", kaMove, "_rigidbody", body,
            "_targetObject", Go("Model", ka).transform, "_damageSE", new AudioClip { name = "KaDamageSE" });
        var settings = Set(new ScriptableStageSettings(), "_huntMaxValue", 10f, "_suckMaxValue", 15f,
            "_huntAvatarStartPointId", "AvatarHunt", "_huntKaStartPointId", "KaHunt");
        Add<StageSettingsLoader>(manager, "_stageSettings", settings);
        manager.AddComponent<TimelineSignal>();
        // Escape starts the Esc action, so the command 'key Escape' reaches whatever has
        // subscribed to it.
        var input = Add<InputReader>(manager, "_bindings", new List<InputReader.Binding> { new() { Action = "Esc", Key = KeyCode.Escape } });
        var goal = Go("Goal");
        // Only the title canvas starts visible at alpha 1; the game and Esc menu canvases start at
        // 0.
        Add<KaGameManager>(manager, "_unitComponent", unit, "_kaMoveController", kaMove, "_titleVCam", titleVCam, "_tpsVCam", tpsVCam,
            "_titleCanvas", Group(Go("TitleCanvas", manager), 1), "_gameCanvas", Group(gameCanvas, 0),
            "_escMenuCanvas", Group(Go("EscMenu", manager), 0), "_huntSlider", Go("HuntSlider", gameCanvas).AddComponent<Slider>(),
            "_suckSlider", Go("SuckSlider", gameCanvas).AddComponent<Slider>(), "_suckTextUGUI", Go("BloodText", gameCanvas).AddComponent<TextMeshProUGUI>(),
            "_visionHuntGauge", vision, "_brain", brain, "_goal", goal.transform, "_inputReader", input,
            "_goalLoadingDirector", Go("GoalTimeline", manager).AddComponent<PlayableDirector>(),
            "_gameClearDirector", Go("ClearTimeline", manager).AddComponent<PlayableDirector>(),
            "_gameOverDirector", Go("GameOverTimeline", manager).AddComponent<PlayableDirector>());
        // A second Set on AvatarNavMesh, because this canvas is made under the game manager after
        // the first Set.
        Set(navMesh, "_huntStartCanvas", Group(Go("HuntStartCanvas", manager), 0));

        // The stage's places and gimmicks.
        Add<StageStartPoint>(Go("AvatarStart", null, new(0, 0, 5)), "_id", "AvatarHunt");
        Add<StageStartPoint>(Go("KaStart", null, new(0, 1.5f, 8)), "_id", "KaHunt");
        var deadPlane = Go("DeadPlane", null, new(0, -5, 0));
        deadPlane.AddComponent<Collider>();
        // Local to the plane at y -5, Near lands at world (0, 1.4, -0.3) and Far at (10, 1, 10).
        Add<DeadPlane>(deadPlane, "_points", new List<Transform> { Go("Near", deadPlane, new(0, 6.4f, -0.3f)).transform, Go("Far", deadPlane, new(10, 6, 10)).transform });
        var returnPlane = Go("ReturnPlane", null, new(0, -10, 0));
        returnPlane.AddComponent<Collider>();
        Add<ReturnPlane>(returnPlane, "_returnPosition", new Vector3(0, 1.5f, 2));
        var swappers = new[] { Go("SwapperA", null, new(5, 1, 0)), Go("SwapperB", null, new(-5, 1, 0)) };
        // Each swapper targets the other: A at x 5 points to B at x -5, and B points back to A.
        for (var i = 0; i < 2; i++)
        {
            swappers[i].AddComponent<Collider>();
            Add<PositionSwapper>(swappers[i], "_target", swappers[1 - i].transform, "_se", new AudioClip { name = "SwapSE" },
                "_audioSource", swappers[i].AddComponent<AudioSource>(), "_effectPrefab", swapEffect);
        }
        var box = Go("Box", null, new(0, 1.6f, 4));
        box.AddComponent<ManipulationTarget>();
        box.AddComponent<Renderer>();
        var manipulator = Go("Manipulator");
        manipulator.AddComponent<TransformHandleManager>();
        manipulator.AddComponent<RuntimeManipulator>();
    }

    /// <summary>A new object under the parent, or at the root, at a local position.</summary>
    private static GameObject Go(string name, GameObject parent = null, Vector3 at = default)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the position local to the new parent; a null parent
        // leaves the object at the root.
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = at;
        return go;
    }

    /// <summary>
    /// Adds the component, then fills its fields, and returns it so it can be passed on as another
    /// field's value.
    /// </summary>
    private static T Add<T>(GameObject go, params object[] fields) where T : Component, new() => Set(go.AddComponent<T>(), fields);

    /// <summary>Fills serialized fields, private ones too, from name and value pairs.</summary>
    private static T Set<T>(T target, params object[] fields)
    {
        // Fields come in name and value pairs: even indexes hold names and odd indexes hold
        // values.
        for (var i = 0; i < fields.Length; i += 2)
        {
            var type = target.GetType();
            FieldInfo field;
            while ((field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null) type = type.BaseType;
            // SetValue does not convert, so the value must already fit the field's type; an int
            // given for a float field throws.
            field.SetValue(target, fields[i + 1]);
        }
        return target;
    }

    private static CanvasGroup Group(GameObject go, float alpha)
    {
        var group = go.AddComponent<CanvasGroup>();
        group.alpha = alpha;
        return group;
    }

    /// <summary>A face preset with each named blend shape at 100.</summary>
    private static ScriptableShapeKeywordData Shape(params string[] names) => Set(new ScriptableShapeKeywordData(), "_keywords",
        names.Select(n => new ScriptableShapeKeywordData.ShapeKeyword { Name = n, Weight = 100 }).ToList());
}
