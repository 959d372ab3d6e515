using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// The virtual cameras under this object. During the hunt one face camera, chosen at random, is live.
    /// </summary>
    public class CameraGroup : MonoBehaviour
    {
        [SerializeField] private List<CinemachineVirtualCamera> _faceCameras = new();

        public void DeactivateAllCameras()
        {
            foreach (var vcam in GetComponentsInChildren<CinemachineVirtualCamera>(true)) vcam.gameObject.SetActive(false);
        }

        public void ActivateRandomFaceCamera()
        {
            var index = Random.Range(0, _faceCameras.Count);
            for (var i = 0; i < _faceCameras.Count; i++) _faceCameras[i].gameObject.SetActive(i == index);
        }

        public void DeactivateFaceCamera()
        {
            foreach (var vcam in _faceCameras) vcam.gameObject.SetActive(false);
        }
    }
}
