/*
 * Runs one stage's flow: the title and gameplay switch through camera priorities and canvas fades,
 * the Esc menu, the goal and end sequences, and two gauges. HuntValue and SuckValue rise during a
 * loop started by LoopStart and stopped by LoopEnd, and HuntValue decays after an idle delay. Both
 * are reactive properties whose subscriptions in Start drive the slider and text, and timeline
 * signals subscribed in Start trigger scene loads. _isGamePlay gates hunt gain and the Esc menu;
 * GameStart sets it and Title clears it.
 */
using Cinemachine;
using Cysharp.Threading.Tasks;
using LorvoLor;
using MsProject;
using R3;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class KaGameManager : SingletonMonoBehaviour<KaGameManager>
{
    [SerializeField] private UnitComponentBase _unitComponent;
    [SerializeField] private KaMoveController _kaMoveController;

    [SerializeField] private float _canvasFadeDuration = 0.5f;

    [SerializeField] private CinemachineVirtualCamera _titleVCam;
    [SerializeField] private CinemachineVirtualCamera _tpsVCam;

    [SerializeField] private CanvasGroup _titleCanvas;
    [SerializeField] private CanvasGroup _gameCanvas;
    [SerializeField] private CanvasGroup _escMenuCanvas;

    [SerializeField] private Slider _huntSlider;
    [SerializeField] private Slider _suckSlider;
    [SerializeField] private TMPro.TextMeshProUGUI _suckTextUGUI;
    [SerializeField] private float _huntMaxValue = 10;
    [SerializeField] private float _suckMaxValue = 15;
    [Tooltip("吸血しておらず、かつ顔の視野内にも入っていない状態がこの秒数続いたら減衰を開始する")]
    [SerializeField] private float _huntDecayDelay = 3f;
    [SerializeField] private float _huntDecaySpeed = 1f;

    public AudioClip ButtonSE;

    public SerializableReactiveProperty<float> HuntValue = new();
    public SerializableReactiveProperty<float> SuckValue = new();

    [SerializeField] private KaVisionHuntGauge _visionHuntGauge;

    private float _huntIdleTimer;

    /// <summary>
    /// Used as the hunt maximum while immune mode is on, and compared against _huntMaxValue to tell
    /// whether immune mode is already active.
    /// </summary>
    private const float HuntImmuneMaxValue = 99999f;
    private float _huntMaxValueBeforeImmune;

    public float HuntMaxValue
    {
        get { return _huntMaxValue; }
    }

    public float SuckMaxValue
    {
        get { return _suckMaxValue; }
    }

    public bool IsHuntMax
    {
        // This compares against the current maximum, so while immune mode is on it stays false
        // unless the value reaches HuntImmuneMaxValue.
        get { return HuntValue.Value >= _huntMaxValue; }
    }

    public void AddHunt(float delta)
    {
        // Hunt gain is dropped outside gameplay, and the result is clamped to the current maximum.
        // For example, 9.8 + 0.5 with a maximum of 10 gives 10.
        if (!_isGamePlay) return;

        HuntValue.Value = Mathf.Min(HuntValue.Value + delta, _huntMaxValue);
    }

    public void ResetHunt()
    {
        HuntValue.Value = 0;
    }

    public void ApplyStageSettings(ScriptableStageSettings settings)
    {
        // A null settings object keeps the serialized maximums.
        if (settings == null) return;
        _huntMaxValue = settings.HuntMaxValue;
        _suckMaxValue = settings.SuckMaxValue;
    }

    public void SetHuntImmuneMode(bool enabled)
    {
        if (enabled)
        {
            ResetHunt();
            // The normal maximum is only remembered when immune mode is not already on, so
            // enabling twice does not overwrite the saved value with HuntImmuneMaxValue.
            if (_huntMaxValue != HuntImmuneMaxValue) _huntMaxValueBeforeImmune = _huntMaxValue;
            _huntMaxValue = HuntImmuneMaxValue;
        }
        else
        {
            ResetHunt();
            // With no loaded stage settings the maximum from before immune mode comes back.
            if (StageSettingsLoader.Current != null)
            {
                _huntMaxValue = StageSettingsLoader.Current.HuntMaxValue;
            }
            else if (_huntMaxValue == HuntImmuneMaxValue)
            {
                _huntMaxValue = _huntMaxValueBeforeImmune;
            }
        }
    }

    public void EnableHuntImmune() => SetHuntImmuneMode(true);
    public void DisableHuntImmune() => SetHuntImmuneMode(false);

    [SerializeField] private CinemachineBrain _brain;
    [SerializeField] private Transform _goal;
    [SerializeField] private PlayableDirector _goalLoadingDirector;

    [SerializeField] private PlayableDirector _gameClearDirector;
    [SerializeField] private PlayableDirector _gameOverDirector;

    private bool _isSuck;
    private bool _isHunt;
    private bool _isGameEnd;
    private bool _isGoalLoad;

    [SerializeField] private string _fire = "Esc";
    [SerializeField] private InputReader _inputReader;
    private bool _isESC;

    private bool _isGamePlay;

    private void Start()
    {
        _inputReader.SubscribeStarted(_fire, OnFireStarted);

        Title();

        // This runs after Title and before the subscriptions, so the first slider update already
        // divides by the stage maximum.
        ApplyStageSettings(StageSettingsLoader.Current);

        HuntValue.Subscribe(value =>
        {
            // The slider shows the value as a fraction of the maximum at the time of each change.
            // For example, 5 out of 10 gives 0.5.
            _huntSlider.value = value / _huntMaxValue;
        }).AddTo(this);

        SuckValue.Subscribe(value =>
        {
            _suckTextUGUI.text = $"吸血した血液：{value:F1} ml";
        }).AddTo(this);

        TimelineSignal.ObserveBool("SceneLoad_Menu").Subscribe(value =>
        {
            SingletonDontDestroyMonoBehaviour<FadeManager>.Instance.AsyncLoadScene("Menu").Forget();
        }).AddTo(this);

        TimelineSignal.ObserveBool("SceneLoad_Retry").Subscribe(value =>
        {
            SingletonDontDestroyMonoBehaviour<FadeManager>.Instance.AsyncLoadScene(SceneManager.GetActiveScene().name).Forget();
        }).AddTo(this);

        // The goal stays hidden until GoalLoading shows it.
        _goal.gameObject.SetActive(false);
    }

    private void Update()
    {
        // During a loop both gauges grow by one unit per second. SuckValue stops at _suckMaxValue,
        // and HuntValue stops at the hunt maximum through AddHunt.
        if (_isSuck) SuckValue.Value = Mathf.Min(SuckValue.Value + Time.deltaTime, _suckMaxValue);
        if (_isHunt) AddHunt(Time.deltaTime);

        UpdateHuntDecay();
    }

    private void UpdateHuntDecay()
    {
        // A missing vision gauge counts as not in sight.
        bool inSight = _visionHuntGauge != null && _visionHuntGauge.IsInSight;
        
        if (_isSuck || inSight)
        {
            _huntIdleTimer = 0;
            return;
        }

        _huntIdleTimer += Time.deltaTime;
        // Example: with a delay of 3 and a speed of 1, a value of 5 starts falling after 3 idle
        // seconds and reaches 0 about 5 seconds later. Sucking or being in sight restarts the
        // wait.
        if (_huntIdleTimer < _huntDecayDelay) return;

        HuntValue.Value = Mathf.Max(HuntValue.Value - _huntDecaySpeed * Time.deltaTime, 0);
    }

    private void OnDestroy()
    {
        _inputReader.UnsubscribeStarted(_fire, OnFireStarted);
    }

    private void OnFireStarted()
    {
        // OpenESC and CloseESC set the flag themselves, so a press they ignore outside gameplay
        // leaves it as it is.
        if (!_isESC)
        {
            OpenESC();
        }
        else
        {
            CloseESC();
        }
    }

    public async void OpenESC()
    {
        if (_isGamePlay == false) return;

        _isESC = true;
        CursolController.CursolLock(false);
        await _escMenuCanvas.FadeAlpha(1, _canvasFadeDuration);
    }

    public async void CloseESC()
    {
        if (_isGamePlay == false) return;

        _isESC = false;
        CursolController.CursolLock(true);
        await _escMenuCanvas.FadeAlpha(0, _canvasFadeDuration);
    }

    public void LoopStart()
    {
        _isHunt = true;
        _isSuck = true;
        // LoopStart plays a small additive motion, a damage face shape and a jiggle on the
        // player's shake manager. The null-conditional calls skip these when CharacterInfo or the
        // shake manager is missing.
        _unitComponent.UnitMotion.AdditivePlay(EAdditiveType.Small);
        _unitComponent.CharacterInfo?.UnitShape.PlayDamageShape();
        PlayerManager.Instance.PlayerComponentBase.CharacterInfo?.NormalShakeManager?.AllJiggle();
    }

    public void LoopEnd()
    {
        _isHunt = false;
        _isSuck = false;
        _unitComponent.CharacterInfo?.UnitShape.SetDefaultFace(3);
    }

    public void LoopCompleted()
    {
        _unitComponent.UnitMotion.AdditivePlay(EAdditiveType.Small);
    }

    public async void GameStart()
    {
        CursolController.CursolLock(true);
        _isGamePlay = true;
        _kaMoveController.SetState(EKaState.Play);

        // In Cinemachine the higher priority camera is shown, so raising the TPS camera above the
        // title camera switches the view. Title sets the priorities the other way round.
        _titleVCam.m_Priority = 0;
        _tpsVCam.m_Priority = 20;

        await UniTask.WhenAll(
            _titleCanvas.FadeAlpha(0, _canvasFadeDuration),
            _gameCanvas.FadeAlpha(1, _canvasFadeDuration)
        );
    }

    public async void Title()
    {
        _isGamePlay = false;
        CursolController.CursolLock(false);
        _kaMoveController.SetState(EKaState.Event);

        _titleVCam.m_Priority = 1000;
        _tpsVCam.m_Priority = 0;

        await UniTask.WhenAll(
            _titleCanvas.FadeAlpha(1, _canvasFadeDuration),
            _gameCanvas.FadeAlpha(0, _canvasFadeDuration)
        );
    }

    public async void GoalLoading()
    {
        // Only the first call shows the goal and plays its timeline; later calls return at once.
        if (_isGoalLoad) return;
        _isGoalLoad = true;

        _goal.gameObject.SetActive(true);

        _goalLoadingDirector.Play();
    }

    public async void GameClear()
    {
        // GameClear and GameOver share _isGameEnd, so whichever is called first runs and the other
        // does nothing.
        if (_isGameEnd) return;
        _isGameEnd = true;

        // RuntimeManipulator unlocks on this key.
        PlayerPrefs.SetInt("GameClear", 1);
        _gameClearDirector.Play();
    }

    public async void GameOver()
    {
        if (_isGameEnd) return;
        _isGameEnd = true;

        // The movement object is disabled before the active scene is reloaded, and the cursor is
        // then unlocked.
        _kaMoveController.gameObject.SetActive(false);
        SingletonDontDestroyMonoBehaviour<FadeManager>.Instance.AsyncLoadScene(SceneManager.GetActiveScene().name);

        CursolController.CursolLock(false);
    }
}
