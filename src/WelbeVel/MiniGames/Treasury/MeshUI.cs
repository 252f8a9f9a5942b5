using UnityEngine;

namespace WelbeVel.MiniGames.Treasury
{
    /// <summary>
    /// A mesh drawn in the UI with its own materials (the card glow). Materials are handed to the
    /// renderer every frame, so a material copy placed in Materials takes effect.
    /// </summary>
    public class MeshUI : MonoBehaviour
    {
        public Material[] Materials;

        protected Renderer _renderer;

        protected virtual void Awake()
        {
            _renderer = GetComponent<Renderer>();
        }

        protected virtual void LateUpdate()
        {
            if (_renderer != null && Materials != null)
            {
                _renderer.sharedMaterials = Materials;
            }
        }
    }
}
