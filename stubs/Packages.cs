// Stand-ins for the packages the scripts use that cannot be had here: Cinemachine, TextMeshPro, Odin
// Inspector, the transform-handle package, R3's Unity part, and the maker's LorvoLor library.
// Only the members the scripts call; each does the plain work its callers rely on.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int m_Priority = 10;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        /// <summary>While set, this camera is live whatever the priorities.</summary>
        public static CinemachineVirtualCamera SoloCamera { get; set; }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}

namespace Sirenix.OdinInspector
{
    /// <summary>Odin serializes dictionaries of its subclasses; here the host fills them.</summary>
    public class SerializedMonoBehaviour : MonoBehaviour { }
}

namespace TransformHandles.Utils
{
    public enum HandleType { POSITION, ROTATION, SCALE }
}

namespace TransformHandles
{
    using TransformHandles.Utils;

    /// <summary>A gizmo on a target; nothing is drawn or dragged here.</summary>
    public class Handle : MonoBehaviour
    {
        public HandleType Type;
        public float AutoScaleSizeInPixels;
        public Transform Target;
    }

    public class TransformHandleManager : MonoBehaviour
    {
        private readonly List<Handle> _handles = new();
        public static TransformHandleManager Instance => FindObjectOfType<TransformHandleManager>();
        public Camera MainCamera;

        public Handle CreateHandle(Transform target)
        {
            var handle = new GameObject("TransformHandle").AddComponent<Handle>();
            handle.Target = target;
            _handles.Add(handle);
            return handle;
        }

        public void RemoveHandle(Handle handle) => _handles.Remove(handle);
    }
}

namespace R3
{
    /// <summary>A ReactiveProperty that the inspector can show.</summary>
    [Serializable]
    public class SerializableReactiveProperty<T> : ReactiveProperty<T> { }

    public static class MonoBehaviourDisposableExtensions
    {
        /// <summary>Disposes the subscription when the behaviour's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, MonoBehaviour behaviour) where T : IDisposable
        {
            behaviour.disposables.Add(disposable);
            return disposable;
        }
    }
}

namespace LorvoLor
{
    public static class MyFunctions
    {
        /// <summary>Puts a copy of the effect at the given object's place; none when the effect is null.</summary>
        public static void PlayEffect(GameObject at, GameObject effect)
        {
            if (effect != null) UnityEngine.Object.Instantiate(effect, at.transform.position, at.transform.rotation);
        }
    }
}
