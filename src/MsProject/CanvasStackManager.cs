using System.Collections.Generic;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Keeps the open canvases as a stack. Only the top one is shown, and those pushed additively over it.
    /// </summary>
    public class CanvasStackManager : SingletonMonoBehaviour<CanvasStackManager>
    {
        private readonly List<Canvas> _stack = new();

        public void PushCanvas(Canvas canvas)
        {
            if (_stack.Count > 0) _stack[^1].enabled = false;
            PushCanvasManagedAdditive(canvas);
        }

        public void PushCanvasManagedAdditive(Canvas canvas)
        {
            _stack.Add(canvas);
            canvas.enabled = true;
        }

        public void PopCanvas()
        {
            if (_stack.Count == 0) return;

            _stack[^1].enabled = false;
            _stack.RemoveAt(_stack.Count - 1);
            if (_stack.Count > 0) _stack[^1].enabled = true;
        }

        /// <summary>
        /// A canvas that is not in the stack pops nothing.
        /// </summary>
        public void PopToCanvas(Canvas targetCanvas)
        {
            while (_stack.Contains(targetCanvas) && _stack[^1] != targetCanvas) PopCanvas();
        }

        public void ReplaceAllWith(Canvas canvas)
        {
            ClearAllCanvas();
            PushCanvas(canvas);
        }

        public void ClearAllCanvas()
        {
            foreach (var canvas in _stack) canvas.enabled = false;
            _stack.Clear();
        }
    }
}
