/*
 * Lets the player pick a ManipulationTarget on screen and move, rotate or scale it with a
 * TransformHandles gizmo, but only once the "GameClear" pref is 1. T toggles the feature, W, E and
 * R choose the handle mode, and a left click selects the target whose screen position is nearest
 * the cursor. A selected object is outlined by appending one shared outline material to each child
 * renderer. The saved material arrays are restored on deselect.
 */
using System.Collections.Generic;
using MsProject;
using TransformHandles;
using TransformHandles.Utils;
using UnityEngine;

/// <summary>
/// A marker component; only objects that carry it can be selected.
/// </summary>
public class ManipulationTarget : MonoBehaviour { }

public class RuntimeManipulator : MonoBehaviour
{
    [SerializeField] private float _handleSizePixels = 192f;
    [SerializeField] private float _maxSelectDistancePx = 1000f;
    [SerializeField] private Camera _camera;

    [SerializeField] private Color _outlineColor = new Color(1f, 0.8f, 0f, 1f);
    [SerializeField] private float _outlineWidth = 0.02f;
    [SerializeField] private Shader _outlineShader;

    private Handle _handle;
    private HandleType _currentMode = HandleType.POSITION;
    private Transform _currentTarget;
    private bool _handleVisible;

    private Material _outlineMat;
    /// <summary>
    /// Holds each renderer's material array from before the outline; AddOutline writes it, and
    /// RemoveOutline restores and then clears it.
    /// </summary>
    private readonly Dictionary<Renderer, Material[]> _savedMaterials = new();

    private void SetPosition() => SetMode(HandleType.POSITION);
    private void SetRotation() => SetMode(HandleType.ROTATION);
    private void SetScale()    => SetMode(HandleType.SCALE);

    /// <summary>
    /// The outline is removed even when no handle exists, and _currentTarget is kept so that
    /// toggling back on can restore the selection.
    /// </summary>
    public void Deselect()
    {
        RemoveOutline();
        if (_handle == null) return;
        TransformHandleManager.Instance.RemoveHandle(_handle);
        Destroy(_handle.gameObject);
        _handle = null;
    }

    private void Awake()
    {
        if (_camera == null) _camera = Camera.main;

        Shader shader = _outlineShader != null
            ? _outlineShader
            : Shader.Find("Hidden/SelectionOutline");

        if (shader != null)
        {
            // HideAndDontSave keeps this runtime material out of the hierarchy and out of saving,
            // which is why OnDestroy destroys it explicitly.
            _outlineMat = new Material(shader) { hideFlags = HideFlags.HideAndDontSave };
            _outlineMat.SetColor("_OutlineColor", _outlineColor);
            _outlineMat.SetFloat("_OutlineWidth", _outlineWidth);
        }
    }

    private void OnDestroy()
    {
        RemoveOutline();
        if (_outlineMat != null) Destroy(_outlineMat);
    }

    private void AddOutline(Transform target)
    {
        if (_outlineMat == null) return;
        // Restoring any earlier outline first means the outline material is never appended twice
        // to the same renderer.
        RemoveOutline();

        _outlineMat.SetColor("_OutlineColor", _outlineColor);
        _outlineMat.SetFloat("_OutlineWidth", _outlineWidth);

        foreach (var rend in target.GetComponentsInChildren<Renderer>())
        {
            // Example: a renderer with 2 materials gets a 3-element array whose last slot is the
            // outline material.
            _savedMaterials[rend] = rend.sharedMaterials;
            var newMats = new Material[rend.sharedMaterials.Length + 1];
            rend.sharedMaterials.CopyTo(newMats, 0);
            newMats[newMats.Length - 1] = _outlineMat;
            rend.sharedMaterials = newMats;
        }
    }

    private void RemoveOutline()
    {
        foreach (var kvp in _savedMaterials)
        {
            if (kvp.Key != null) kvp.Key.sharedMaterials = kvp.Value;
        }
        _savedMaterials.Clear();
    }

    private void Start()
    {
        if (TransformHandleManager.Instance != null)
        {
            TransformHandleManager.Instance.MainCamera = _camera;
        }
    }

    private void Update()
    {
        // Turning the feature off deselects but keeps _currentTarget, and turning it on spawns the
        // handle and outline for that target again.
        if (Input.GetKeyDown(KeyCode.T) && PlayerPrefs.GetInt("GameClear") == 1)
        {
            _handleVisible = !_handleVisible;

            if (!_handleVisible)
            {
                Deselect();
                SingletonMonoBehaviour<FloatingTextDisplay>.Instance.Show("マニピュレーター: OFF");
            }
            else
            {
                if (_currentTarget != null)
                {
                    SpawnHandle(_currentTarget);
                    AddOutline(_currentTarget);
                }
                SingletonMonoBehaviour<FloatingTextDisplay>.Instance.Show("マニピュレーター: ON");
            }
        }

        if (!_handleVisible) return;

        if (Input.GetKeyDown(KeyCode.W)) SetPosition();
        if (Input.GetKeyDown(KeyCode.E)) SetRotation();
        if (Input.GetKeyDown(KeyCode.R)) SetScale();

        if (!Input.GetMouseButtonDown(0)) return;

        Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
        int handleLayer = LayerMask.NameToLayer("TransformHandle");
        // A click on a handle collider is left to the gizmo and does not change the selection. The
        // check is skipped when the layer does not exist.
        if (handleLayer >= 0 && Physics.Raycast(ray, out _, float.PositiveInfinity, 1 << handleLayer)) return;

        Vector2 mouse = Input.mousePosition;
        var manipulationTargets = FindObjectsByType<ManipulationTarget>(FindObjectsSortMode.None);

        ManipulationTarget nearest = null;
        // Starting at the maximum distance means no target farther than _maxSelectDistancePx from
        // the cursor is chosen, and a click with none in range keeps the current selection.
        float minDistPx = _maxSelectDistancePx;

        foreach (var mt in manipulationTargets)
        {
            Vector3 screenPos = _camera.WorldToScreenPoint(mt.transform.position);

            // A negative depth means the target is behind the camera.
            if (screenPos.z < 0f) continue;

            float dist = Vector2.Distance(mouse, screenPos);
            if (dist < minDistPx)
            {
                minDistPx = dist;
                nearest = mt;
            }
        }

        if (nearest != null)
        {
            Select(nearest.transform);
        }
    }

    private void Select(Transform target)
    {
        Deselect();
        _currentTarget = target;
        _handleVisible = true;
        AddOutline(target);
        SpawnHandle(target);
    }

    private void SpawnHandle(Transform target)
    {
        _handle = TransformHandleManager.Instance.CreateHandle(target);
        if (_handle == null) return;

        // The new handle takes the last chosen mode, so a W, E or R choice carries over between
        // selections.
        _handle.Type = _currentMode;
        _handle.AutoScaleSizeInPixels = _handleSizePixels;
    }

    private void SetMode(HandleType mode)
    {
        _currentMode = mode;
        if (_handle != null) _handle.Type = mode;
    }
}
