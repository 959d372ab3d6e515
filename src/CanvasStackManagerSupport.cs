/*
 * Forwards each call to the CanvasStackManager singleton, giving scene objects instance methods to
 * push, pop, replace and clear canvases. OnSerachNameCanvas also looks up a canvas by name in the
 * scene and pushes it as managed additive.
 */
using System;
using Cysharp.Threading.Tasks;
using MsProject;
using UnityEngine;

public class CanvasStackManagerSupport : MonoBehaviour
{
    public void OnSingletonPushCanvas(Canvas canvas)
    {
        CanvasStackManager.Instance.PushCanvas(canvas);
    }
    public void OnSingletonPushCanvasManagedAdditive(Canvas canvas)
    {
        CanvasStackManager.Instance.PushCanvasManagedAdditive(canvas);
    }
    public void OnSingletonPopCanvas()
    {
        CanvasStackManager.Instance.PopCanvas();
    }

    public void OnSingletonPopToCanvas(Canvas targetCanvas)
    {
        CanvasStackManager.Instance.PopToCanvas(targetCanvas);
    }

    public void OnSingletonReplaceAllWith(Canvas canvas)
    {
        CanvasStackManager.Instance.ReplaceAllWith(canvas);
    }

    public void OnSingletonClearAllCanvas()
    {
        CanvasStackManager.Instance.ClearAllCanvas();
    }
    /// <summary>
    /// Accepts either a root object name or "Parent/Child" and splits at the first slash. For
    /// example, "A/B/C" searches for the path "B/C" under A. Any failed lookup returns without
    /// pushing.
    /// </summary>
    public void OnSerachNameCanvas(string canvasName)
    {
        Canvas targetCanvas;

        // "/" が含まれているかチェック
        int slashIndex = canvasName.IndexOf('/');

        if (slashIndex >= 0)
        {
            // "GameObject名/Canvas名" の形式
            string gameObjectName = canvasName.Substring(0, slashIndex);
            string childCanvasName = canvasName.Substring(slashIndex + 1);

            // 親GameObjectを検索
            var parentObj = GameObject.Find(gameObjectName);
            if (parentObj == null)
            {
                return;
            }

            // 子のCanvas Transformを取得
            var childCanvasTransform = parentObj.transform.Find(childCanvasName);
            if (childCanvasTransform == null)
            {
                return;
            }

            targetCanvas = childCanvasTransform.GetComponent<Canvas>();
        }
        else
        {
            // "Canvas名" のみの場合
            var canvasObj = GameObject.Find(canvasName);
            if (canvasObj == null)
            {
                return;
            }

            targetCanvas = canvasObj.GetComponent<Canvas>();
        }

        // A found object that has no Canvas component is ignored.
        if (targetCanvas == null)
        {
            return;
        }

        CanvasStackManager.Instance.PushCanvasManagedAdditive(targetCanvas);
    }
}
