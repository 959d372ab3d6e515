using UnityEngine;

namespace MsProject
{
    public static class CursolController
    {
        /// <summary> Locks and hides the cursor, or frees and shows it. </summary>
        public static void CursolLock(bool isLock)
        {
            Cursor.lockState = isLock ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !isLock;
        }
    }
}
