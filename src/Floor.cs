using UnityEngine;

namespace AdventureCore
{
    // Marks a floor collider (layer "Floor") with the material its footsteps sound of
    public class Floor : MonoBehaviour
    {
        /// <summary>
        /// FootstepSFXData.GetSFX maps each value to its own clip array.
        /// </summary>
        public enum Material
        {
            Generic,
            Grass,
            Wood
        }

        public Material mat;
    }
}
