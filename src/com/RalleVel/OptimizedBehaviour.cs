using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Common base of the project's behaviours.
    /// </summary>
    public class OptimizedBehaviour : MonoBehaviour
    {
    }
}
