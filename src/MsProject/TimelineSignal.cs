using System.Collections.Generic;
using R3;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Passes a timeline's signals on by key: the signal receiver calls SendTrue with its key.
    /// </summary>
    public class TimelineSignal : MonoBehaviour
    {
        private static readonly Dictionary<string, Subject<bool>> Subjects = new();

        public static Observable<bool> ObserveBool(string key) => GetSubject(key);

        public void SendTrue(string key)
        {
            GetSubject(key).OnNext(true);
        }

        private static Subject<bool> GetSubject(string key)
        {
            if (!Subjects.TryGetValue(key, out var subject)) Subjects[key] = subject = new Subject<bool>();
            return subject;
        }
    }
}
