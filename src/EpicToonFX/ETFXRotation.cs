/*
 * Spins the object every frame by rotateVector degrees per second, around local or world axes as
 * rotateSpace selects.
 */
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXRotation : MonoBehaviour
    {
        /// <summary>
        /// Rotate axises by degrees per second
        /// </summary>
        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector2.zero;

        public spaceEnum rotateSpace;

        public enum spaceEnum
        {
            Local,
            World
        }

        void Start()
        {
        }

        void Update()
        {
            // Scaling by deltaTime keeps the turn rate independent of frame rate.
            if (rotateSpace == spaceEnum.Local)
                transform.Rotate(rotateVector * Time.deltaTime);
            if (rotateSpace == spaceEnum.World)
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
        }
    }
}
