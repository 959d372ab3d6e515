using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// A place, found by its id, where the hunt puts the avatar or the insect.
    /// </summary>
    public class StageStartPoint : MonoBehaviour
    {
        [SerializeField] private string _id;

        /// <summary>
        /// Only active points are found; null when none has the id.
        /// </summary>
        public static StageStartPoint Find(string id)
        {
            foreach (var point in FindObjectsByType<StageStartPoint>(FindObjectsSortMode.None))
            {
                if (point._id == id) return point;
            }

            return null;
        }
    }
}
