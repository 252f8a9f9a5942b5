/*
 * Scrolls a texture on one of the renderer's materials by adding rate times frame time to its
 * offset each LateUpdate.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour {
    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";
    public bool ignoreTimeScale = false;

    Vector2 uvOffset = Vector2.zero;
    int textureID;
    Renderer r;

    void Awake() {
        r = GetComponent<Renderer>();
        textureID = Shader.PropertyToID( textureName );
    }

    void LateUpdate() {
        // For example, a rate of (1, 0) for half a second adds (0.5, 0). The offset keeps growing
        // while the renderer is disabled.
        uvOffset += ( uvAnimationRate * ( ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime ) );
        if( r.enabled ) {
            r.materials[materialIndex].SetTextureOffset( textureID, uvOffset );
        }
    }
}
