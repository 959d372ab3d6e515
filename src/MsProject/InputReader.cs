/*
 * Maps action names to keys and, each frame, invokes the handlers of every action whose key went
 * down that frame. The handlers for each action are combined into one delegate, so several can
 * subscribe; bindings come from the serialized list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Binds action names to keys and starts an action's handlers on the frame its key goes down.
    /// </summary>
    public class InputReader : MonoBehaviour
    {
        [Serializable]
        public class Binding
        {
            public string Action;
            public KeyCode Key;
        }

        [SerializeField] private List<Binding> _bindings = new();
        private readonly Dictionary<string, Action> _started = new();

        public void SubscribeStarted(string action, Action handler)
        {
            // Adding a delegate to a missing entry starts from null, so the first subscribe simply
            // stores the handler.
            _started[action] = _started.GetValueOrDefault(action) + handler;
        }

        public void UnsubscribeStarted(string action, Action handler)
        {
            _started[action] = _started.GetValueOrDefault(action) - handler;
        }

        private void Update()
        {
            foreach (var binding in _bindings)
            {
                if (Input.GetKeyDown(binding.Key)) _started.GetValueOrDefault(binding.Action)?.Invoke();
            }
        }
    }
}
