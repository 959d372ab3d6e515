/*
 * Selects the live Cinemachine virtual camera by priority. Every camera in _sceneCameras drops to
 * _minPriority, and the chosen one rises to _targetPriority.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class VCamManager : MonoBehaviour
{
    [SerializeField] private List<VcamInfo> _keyCameras = new List<VcamInfo>();
    [SerializeField] private List<CinemachineVirtualCamera> _sceneCameras = new List<CinemachineVirtualCamera>();
    [SerializeField] private int _minPriority;
    [SerializeField] private int _targetPriority = 10;
    
    [Serializable]
    public class VcamInfo
    {
        public string Key;
        public CinemachineVirtualCamera VCam;
    }

    private void Start()
    {
        // Adds every virtual camera in the scene, inactive ones included, after any assigned in
        // the inspector. A camera listed twice is simply reset twice.
        _sceneCameras.AddRange(FindObjectsOfType<CinemachineVirtualCamera>(true));
    }

    public void SetVCam(CinemachineVirtualCamera vcam)
    {
        foreach (var sceneCamera in _sceneCameras)
        {
            sceneCamera.m_Priority = _minPriority;
        }
        vcam.m_Priority = _targetPriority;
    }

    /// <summary>
    /// Every entry whose Key matches is raised, so duplicate keys raise several cameras. With no
    /// match, all cameras stay at _minPriority.
    /// </summary>
    public void SetSelectKeywordVCam(string keyword)
    {
        foreach (var sceneCamera in _sceneCameras)
        {
            sceneCamera.m_Priority = _minPriority;
        }

        foreach (var keyCamera in _keyCameras)
        {
            if (keyCamera.Key == keyword)
            {
                keyCamera.VCam.m_Priority = _targetPriority;
            }
        }
    }
}
