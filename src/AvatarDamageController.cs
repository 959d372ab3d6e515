/*
 * Drives the avatar's reaction to hits and to the finishing move through AvatarNavMesh's hunt
 * state. Damage switches the state to Damage, plays the hit animation and sounds, and takes one
 * health point. After a wait it either drops the avatar into Down or resumes the hunt through
 * HuntStart(false). When Damage ends in Down, it records the down animation and the finish point
 * in _lastDownStateName and _lastFinishPoint. ExecuteFinish reads those fields, so a
 * permanent-down return only replays the down animation after a Damage has reached Down.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MsProject;
using UnityEngine;

public class AvatarDamageController : MonoBehaviour
{
    /// <summary>
    /// ExecuteFinish picks one entry uniformly at random. With an empty list no finish motion is
    /// cross-faded, but the sounds, delay and return still run.
    /// </summary>
    [SerializeField] private List<FinishMoveEntry> _finishMoves = new();
    [SerializeField] private MsProject.UnitComponentBase _unitComponent;
    [SerializeField] private AvatarNavMesh _avatarNavMesh;
    [SerializeField] private MsProject.AvatarPoseController _avatarPoseController;
    /// <summary>
    /// Fallback wait before the return step. A move's ReturnDelayOverride wins when it is 0 or
    /// more, so an override of -1 falls back to this value, 3 seconds by default.
    /// </summary>
    [Tooltip("各フィニッシュモーションでReturnDelayOverrideが0以上に設定されていれば、そちらが優先される")]
    [SerializeField] private float _finishReturnDelay = 3f;
    // _avatarNavMeshのリテラルが直値なので、
    // 変更できるように最後のダウンステート/フィニッシュポイントを保持しておく
    private string _lastDownStateName;
    /// <summary>
    /// Written together with _lastDownStateName when Damage ends in Down, and shown again when a
    /// permanent-down finish returns to Down.
    /// </summary>
    private MsProject.KaFinishPoint _lastFinishPoint;
    /// <summary>
    /// When true, ExecuteFinish puts the avatar back into its last down state instead of switching
    /// to Off mode.
    /// </summary>
    private bool _isPermanentDownMode = false;
    [Tooltip("OFFにすると、永久ダウンモードでダウン状態に戻る際に画面フェードを挟まなくなる")]
    [SerializeField] private bool _permanentDownModeUseFade = true;
    [SerializeField] private AudioClip _hitDamageSE;
    [SerializeField] private string _hitDamageVoiceName;
    [SerializeField] private AudioClip _finishDamageSE;
    [SerializeField] private string _finishDamageVoiceName;

    public void SetPermanentDownMode(bool enabled)
    {
        _isPermanentDownMode = enabled;
    }

    public void EnablePermanentDownMode() => SetPermanentDownMode(true);

    public void DisablePermanentDownMode() => SetPermanentDownMode(false);

    public void SetPermanentDownModeUseFade(bool enabled)
    {
        _permanentDownModeUseFade = enabled;
    }

    public void EnablePermanentDownModeFade() => SetPermanentDownModeUseFade(true);

    public void DisablePermanentDownModeFade() => SetPermanentDownModeUseFade(false);

    public async void Damage(KaAvatarTargetPoint point)
    {
        // Hits are ignored while the avatar is recoiling or down, so overlapping hits cannot take
        // extra health or restart the delay.
        if (_avatarNavMesh.HuntState.Value == EHuntState.Damage) return;
        if (_avatarNavMesh.HuntState.Value == EHuntState.Down) return;
        
        _avatarNavMesh.ChangeState(EHuntState.Damage);
        _unitComponent.Animator.CrossFade(point.DamageStateName, 0.25f);
        _unitComponent.CharacterInfo.UnitShape?.PlayDamageShape();
        // ここで体力を減らして、ダメージの待機が終わったら判断して遷移する
        _unitComponent.Health.TakeDamage(1);
        if (_hitDamageSE != null && MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance != null)
            MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance.PlayOneShot(_hitDamageSE, MsProject.EAudioType.SE);
        if (!string.IsNullOrEmpty(_hitDamageVoiceName))
            _unitComponent.CharacterInfo?.UnitVoice?.PlayVoice(_hitDamageVoiceName);
        await UniTask.Delay(TimeSpan.FromSeconds(point.DamageDelay));

        // Checked only after the damage delay, against the health left after this hit. With 2
        // points before the hit and one taken, 1 remains and the avatar goes Down. With 3 points,
        // 2 remain, so it waits a second and resumes the hunt.
        if (_unitComponent.Health.CurrentHealth.CurrentValue <= 1)
        {
            _unitComponent.Animator.CrossFade(point.DownStateName, 0.25f);
            _avatarNavMesh.ChangeState(EHuntState.Down);
            _lastDownStateName = point.DownStateName;
            _lastFinishPoint = point.FinishPoint;
            // The point may have no finish point; if it has one, it is shown while the avatar is
            // down.
            point.FinishPoint?.SetActive(true);
        }
        else
        {
            await UniTask.Delay(TimeSpan.FromSeconds(1.0));
            // The non-initial path skips the fade and warp, and only returns to Hunt if the state
            // is unchanged after its delay.
            _avatarNavMesh.HuntStart(false);
        }
    }

    /// <summary>
    /// フィニッシュ開始。フィニッシュモーション→フェード→OffModeもしくは永久ダウン復帰の順で遷移させる。
    /// </summary>
    public async void ExecuteFinish()
    {
        // ランダムで1つフィニッシュモーションを選択して再生
        var move = _finishMoves.Count > 0
            ? _finishMoves[UnityEngine.Random.Range(0, _finishMoves.Count)]
            : null;
        // A move without a motion name still supplies its delay override below.
        if (move != null && !string.IsNullOrEmpty(move.MotionName))
        {
            _unitComponent.Animator.CrossFade(move.MotionName, 0.25f);
        }

        if (_finishDamageSE != null && MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance != null)
            MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance.PlayOneShot(_finishDamageSE, MsProject.EAudioType.SE);
        if (!string.IsNullOrEmpty(_finishDamageVoiceName))
            _unitComponent.CharacterInfo?.UnitVoice?.PlayVoice(_finishDamageVoiceName);

        // モーション再生から復帰処理開始までの猶予
        await UniTask.Delay(TimeSpan.FromSeconds(
            (move != null && move.ReturnDelayOverride >= 0) ? move.ReturnDelayOverride : _finishReturnDelay));

        // 永久ダウンで fade OFF なら暗転を行わない。標準復帰・永久ダウン復帰の両方で適用
        bool useFade = !_isPermanentDownMode || _permanentDownModeUseFade;
        // The fade is skipped only in permanent-down mode with fade turned off. The standard
        // Off-mode return always fades.
        if (useFade)
            await SingletonMonoBehaviour<CanvasFader>.Instance.FadeIn();

        if (_isPermanentDownMode)
        {
            // 永久ダウン: ダウン状態に戻り、そのまま維持
            if (!string.IsNullOrEmpty(_lastDownStateName))
                _unitComponent.Animator.CrossFade(_lastDownStateName, 0.25f);
            // Staying in Down makes Damage keep ignoring hits while the avatar lies there.
            _avatarNavMesh.ChangeState(EHuntState.Down);
            _lastFinishPoint?.SetActive(true);
        }
        else
        {
            // 標準: 待機モードへ
            _avatarNavMesh.SetOFFMode();
            // SetOFFMode has already reset the hunt gauge and its latch before the random pose
            // plays.
            _avatarPoseController?.PlayRandomPose();
        }

        if (useFade)
        {
            // Keeps the screen covered for one second after the state change before fading back.
            await UniTask.Delay(TimeSpan.FromSeconds(1.0));
            await SingletonMonoBehaviour<CanvasFader>.Instance.FadeOut();
        }
    }

    /// <summary> エディタ確認用：指定モーションを直接再生する </summary>
    public void PreviewMotion(string motionName)
    {
        // An empty name does nothing rather than cross-fading to an unnamed state.
        if (!string.IsNullOrEmpty(motionName))
            _unitComponent.Animator.CrossFade(motionName, 0.25f);
    }
}
