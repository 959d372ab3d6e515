using System;
using System.Collections.Generic;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// A face preset: blend shape names with the weights it gives them.
    /// </summary>
    public class ScriptableShapeKeywordData : ScriptableObject
    {
        [Serializable]
        public class ShapeKeyword
        {
            public string Name;
            public float Weight;
        }

        [SerializeField] private List<ShapeKeyword> _keywords = new();

        public List<ShapeKeyword> Keywords => _keywords;
    }
}
