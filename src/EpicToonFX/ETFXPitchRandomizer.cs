using UnityEngine;

namespace EpicToonFX
{
    public class ETFXPitchRandomizer : MonoBehaviour
    {
        /// <summary>
        /// Base audio pitch will be affected by this random percentage (parameter of 10 will randomize audio by 1 - 10%)
        /// </summary>
        public float randomPercent = 10;

        private void Start()
        {
            transform.GetComponent<AudioSource>().pitch *= 1 + Random.Range(-randomPercent / 100, randomPercent / 100);
        }
    }
}
