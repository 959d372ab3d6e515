/*
 * Runs the avatar's hunt state machine, stored in the reactive HuntState property. In Off, Update
 * polls the game manager's hunt gauge and starts a hunt once it is full. Damage and Down freeze
 * the per-frame logic; in any other state Update counts down the attack cooldown and tries Attack.
 * HuntStart(true) runs the full reset, with fade, heal, warp of both characters to start points
 * and the intro camera, before entering Hunt. HuntStart(false) just returns to Hunt after
 * _delayTime. A subscription made in Start toggles chasing, face IK, target points, the vision
 * gauge and the mesh colliders to match each state change.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;

public class AvatarNavMesh : MonoBehaviour
{
    [SerializeField] private MsProject.UnitComponentBase _unitComponent;
    [SerializeField] private AvatarDamageController _avatarDamageController;
    [SerializeField] private Transform _target;
    [SerializeField] private Animator _animator;
    [SerializeField] private MsProject.KaTargetMover _mover;
    [SerializeField] private MsProject.KaTargetFaceIK _faceIK;
    [SerializeField] private MsProject.KaVisionHuntGauge _visionGauge;
    [SerializeField] private MsProject.KaAvatarTargetPoints _huntTargetPoints;
    /// <summary>
    /// Wait used by both HuntStart paths: before the fade-out in the full reset, and before
    /// returning to Hunt in the short path.
    /// </summary>
    [SerializeField] private float _delayTime = 1.0f;
    [SerializeField] private CinemachineVirtualCamera _huntStartVcam;
    [SerializeField] private MsProject.ScriptableShapeKeywordData _huntStartShape;
    [SerializeField] private CanvasGroup _huntStartCanvas;
    [SerializeField] private GameObject _ka;
    [SerializeField] private string _avatarStartPointId;
    [SerializeField] private string _kaStartPointId;
    [SerializeField] private MsProject.AvatarPoseController _poseController;
    [SerializeField] private MsProject.KaAttackController _kaAttackController;
    /// <summary>
    /// Objects switched on for _attackColliderActiveTime seconds during each attack, then off
    /// again.
    /// </summary>
    [SerializeField] private List<GameObject> _activeColliders = new();
    /// <summary>
    /// Reloaded at the start of each attack and by both HuntStart paths, so the first attack of a
    /// hunt waits this long.
    /// </summary>
    [SerializeField] private float _attackCoolTime = 4.0f;
    [SerializeField] private float _attackColliderActiveTime = 1.0f;
    [Tooltip("対象との距離がこの値以下でないと攻撃しない")]
    [SerializeField] private float _attackRange = 3.0f;
    [SerializeField] private float _downDuration = 3.0f;
    /// <summary>
    /// Disabled by the full HuntStart before entering Hunt and re-enabled when the state becomes
    /// Off. GetMeshColliders can fill this list.
    /// </summary>
    [SerializeField] private List<MeshCollider> _meshColliders = new();
    [SerializeField] private MsProject.CameraGroup _cameraGroup;
    [SerializeField] private GameObject _attackPrefab;
    [SerializeField] private Transform _attackPoint;
    [SerializeField] private AudioClip _attackSE;
    [SerializeField] private string _attackVoiceName;
    /// <summary>
    /// Counts down in Update, and Attack only proceeds once it is negative.
    /// </summary>
    private float _attackTimer = 0.0f;
    /// <summary>
    /// Latch that stops CheckHuntGaugeMax from calling HuntStart every frame while the gauge stays
    /// full. SetOFFMode clears it.
    /// </summary>
    private bool _isLoadingHunt = false;
    private EHuntState _oldState;
    private void Awake()
    {
        // The collaborators are wired in Awake, so they are set before any Start runs.
        if (_mover != null) _mover.SetTarget(_target);
        if (_visionGauge != null) _visionGauge.SetWatchTarget(_ka);
        if (_huntTargetPoints != null) _huntTargetPoints.SetDamageTarget(_avatarDamageController);
    }

    private void Start()
    {
        // Skip(1) drops the value replayed on subscription, so the handler runs only on real
        // changes. The initial vision gauge state is therefore set by hand after the subscription.
        HuntState.Skip(1).Subscribe(state =>
        {
            var isHunt = state == EHuntState.Hunt;
            _mover?.SetChasing(isHunt);
            _faceIK?.SetActive(isHunt);
            // The vision gauge is active only in Off, the state in which Update checks for a full
            // hunt gauge.
            _visionGauge?.SetActive(state == EHuntState.Off);
            _huntTargetPoints?.SetActive(isHunt);

            // Colliders come back only on entering Off. Down, Damage and Attack leave them as
            // HuntStart set them.
            if (state == EHuntState.Off)
            {
                foreach (var collider in _meshColliders)
                {
                    collider.enabled = true;
                }
            }
        }).AddTo(this);

        _visionGauge?.SetActive(HuntState.Value == EHuntState.Off);
    }

    private void Update()
    {
        if (HuntState.Value != EHuntState.Off)
        {
            if (HuntState.Value == EHuntState.Damage)
            {
                return;
            }

            if (HuntState.Value == EHuntState.Down)
            {
                return;
            }

            // Subtraction stops once the timer is negative, so it settles just below zero instead
            // of falling further.
            if (_attackTimer >= 0)
            {
                _attackTimer -= Time.deltaTime;
            }

            // Attack is called every frame, and its own guards decide whether anything happens.
            Attack();
            return;
        }

        CheckHuntGaugeMax();
    }

    private void CheckHuntGaugeMax()
    {
        // The gauge check runs only in Off, and _isLoadingHunt keeps it to one HuntStart per full
        // gauge.
        if (!MsProject.SingletonMonoBehaviour<KaGameManager>.Instance.IsHuntMax) return;
        if (_isLoadingHunt) return;

        _isLoadingHunt = true;

        HuntStart();
    }
    
    public async void HuntStart(bool isInit = true)
    {
        if (isInit)
        {
            // Waits two seconds, then fades in so the reset and warps happen while the screen is
            // covered.
            await UniTask.Delay(TimeSpan.FromSeconds(2.0));
            await MsProject.SingletonMonoBehaviour<MsProject.CanvasFader>.Instance.FadeIn();
            _kaAttackController.CancelAttack();
            _kaAttackController.DetachAndRetreat();
            _unitComponent.Health.FullHeal();
            MsProject.SingletonMonoBehaviour<KaGameManager>.Instance.ResetHunt();
            _cameraGroup?.DeactivateAllCameras();
            var currentStage = MsProject.StageSettingsLoader.Current;
            // Stage settings override the serialized start point IDs only when they are non-empty;
            // otherwise the inspector values are used.
            var avatarStartPointId = !string.IsNullOrEmpty(currentStage?.HuntAvatarStartPointId)
                ? currentStage.HuntAvatarStartPointId
                : _avatarStartPointId;
            var kaStartPointId = !string.IsNullOrEmpty(currentStage?.HuntKaStartPointId)
                ? currentStage.HuntKaStartPointId
                : _kaStartPointId;
            WarpToStartPoint(transform, avatarStartPointId, "吸血対象");
            WarpToStartPoint(_ka.transform, kaStartPointId, "蚊");
            _animator.CrossFade("Locomotion", 0.25f);
            await UniTask.Delay(TimeSpan.FromSeconds(_delayTime));
            await MsProject.SingletonMonoBehaviour<MsProject.CanvasFader>.Instance.FadeOut();
            // Soloing the intro camera shows it for one second alongside the intro canvas, after
            // which the solo is cleared.
            CinemachineBrain.SoloCamera = _huntStartVcam;
            MsProject.SingletonMonoBehaviour<MsProject.PlayerManager>.Instance.PlayerComponentBase.CharacterInfo?.UnitShape?.SetShapePreset(_huntStartShape, -1f, -1f);
            _huntStartCanvas.alpha = 1.0f;
            await UniTask.Delay(TimeSpan.FromSeconds(1.0));
            CinemachineBrain.SoloCamera = null;
            // The cooldown restarts here, so the avatar cannot attack the moment the hunt begins.
            _attackTimer = _attackCoolTime;
            _cameraGroup?.ActivateRandomFaceCamera();
            
            foreach (var meshCollider in _meshColliders)
            {
                meshCollider.enabled = false;
            }

            ChangeState(EHuntState.Hunt);
        }
        else
        {
            _attackTimer = _attackCoolTime;
            _animator.CrossFade("Locomotion", 0.25f);
            var state = HuntState.Value;
            await UniTask.Delay(TimeSpan.FromSeconds(_delayTime));
            // A hit or a finish during the delay has changed the state and decides what follows.
            if (HuntState.Value != state) return;
            CinemachineBrain.SoloCamera = null;
            
            ChangeState(EHuntState.Hunt);
        }
    }

    private void WarpToStartPoint(Transform target, string startPointId, string label)
    {
        var startPoint = MsProject.StageStartPoint.Find(startPointId);
        // If the start point is missing, a warning is logged and the target stays where it is.
        if (startPoint == null)
        {
            Debug.LogWarning($"[AvatarNavMesh] {label}の開始位置ID:{startPointId} の StageStartPoint が見つかりません");
            return;
        }

        target.position = startPoint.transform.position;
        target.rotation = startPoint.transform.rotation;
    }

    public async void Attack()
    {
        // Guards run in order: cooldown still running, already attacking, no mover or target not
        // in front, no target, or target beyond _attackRange. Any of these returns without
        // attacking.
        if (_attackTimer >= 0) return;
        if (HuntState.Value == EHuntState.Attack) return;
        if (_mover == null || !_mover.IsTargetInFront) return;
        if (_target == null) return;
        if (Vector3.Distance(transform.position, _target.position) > _attackRange) return;

        ChangeState(EHuntState.Attack);
        _animator.CrossFade("Attack", 0.0f);
        _attackTimer = _attackCoolTime;
        if (_attackSE != null && MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance != null)
            MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance.PlayOneShot(_attackSE, MsProject.EAudioType.SE);
        if (!string.IsNullOrEmpty(_attackVoiceName))
            _unitComponent.CharacterInfo?.UnitVoice?.PlayVoice(_attackVoiceName);
        
        foreach (var col in _activeColliders)
        {
            col.SetActive(true);
        }

        if (_attackPrefab != null)
        {
            // Spawns the attack effect at _attackPoint, turned to face _ka.
            var attack = Instantiate(_attackPrefab);
            attack.transform.position = _attackPoint.position;
            attack.transform.LookAt(_ka.transform);
        }
        
        // With the defaults the attack lasts 1 second of active colliders plus 2 seconds of
        // recovery. After that, HuntStart(false) reloads the cooldown.
        await UniTask.Delay(TimeSpan.FromSeconds(_attackColliderActiveTime));
        
        foreach (var col in _activeColliders)
        {
            col.SetActive(false);
        }

        await UniTask.Delay(TimeSpan.FromSeconds(2.0));
        
        // A hit during the attack leaves Damage or Down, and the damage side resumes the hunt
        // itself.
        if (HuntState.Value == EHuntState.Attack) HuntStart(false);
    }

    /// <summary>
    /// Resets the gauge and clears _isLoadingHunt, so a newly filled gauge can start the next hunt.
    /// </summary>
    public void SetOFFMode()
    {
        ChangeState(EHuntState.Off);
        MsProject.SingletonMonoBehaviour<KaGameManager>.Instance.ResetHunt();
        _isLoadingHunt = false;
        _cameraGroup?.DeactivateFaceCamera();
    }
    
    /// <summary>
    /// Appends every MeshCollider found on this object and its children, so calling it again adds
    /// duplicates to the list.
    /// </summary>
    public void GetMeshColliders()
    {
        var colliders = GetComponentsInChildren<MeshCollider>();

        foreach (var collider in colliders)
        {
            _meshColliders.Add(collider);    
        }
    }

    /// <summary>
    /// Records the outgoing state in _oldState before assigning the new one.
    /// </summary>
    public void ChangeState(EHuntState state)
    {
        if (_oldState != HuntState.Value)
            _oldState = HuntState.Value;
        
        HuntState.Value = state;
    }
    
    /// <summary>
    /// AvatarDamageController reads Value to ignore repeated hits, and the subscription in Start
    /// reacts to each assignment.
    /// </summary>
    public SerializableReactiveProperty<EHuntState> HuntState { get; private set; } = new();
}
