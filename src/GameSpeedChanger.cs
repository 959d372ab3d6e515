using System;
using UnityEngine;

/// <summary>
/// ゲーム全体の進行速度を管理する静的クラス
/// Time.timeScaleを経由しseをすべて操作します
/// </summary>
public static class GameSpeedChanger
{
    /// <summary> 現在のゲーム倍速設定値 </summary>
    public static float CurrentSpeed { get; private set; } = 1.0f;

    /// <summary> 倍速設定が変更された際に発火するイベント </summary>
    public static event Action<float> OnSpeedChanged;

    /// <summary>
    /// ゲーム速度を設定します
    /// </summary>
    public static void SetSpeed(float speed)
    {
        // 極端に0以下（数値誤差）にならないようにガードをかける
        CurrentSpeed = Mathf.Max(0.0f, speed);

        // Time.timeScale に適用
        Time.timeScale = CurrentSpeed;

        // 物理演算をスムーズにするため、FixedDeltaTime も合わせて調整（推奨）
        // デフォルトの物理更新は 0.02秒(50回/秒)
        Time.fixedDeltaTime = 0.02f * CurrentSpeed;
        
        // 設定変更を各クラスへ通知
        OnSpeedChanged?.Invoke(CurrentSpeed);
    }

    /// <summary> 速度を標準の等倍(1.0)に戻します </summary>
    public static void Reset()
    {
        // Brings fixedDeltaTime back to 0.02 along with timeScale.
        SetSpeed(1.0f);
    }

    /// <summary> 完全に停止させます（ポーズ等に利用可能） </summary>
    public static void Pause()
    {
        // Speed 0 also sets fixedDeltaTime to 0, so physics steps stop until SetSpeed is called
        // with a positive value.
        SetSpeed(0.0f);
    }
}
