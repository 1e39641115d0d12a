using UnityEngine;

public class HintRenderer : MonoBehaviour
{
    public Camera cam;
    private Texture2D texture;

    void Start() {
        Render();
    }

    private void Render() {
        // The temporary render texture is released right after being copied into a Texture2D,
        // which the material keeps.
        RenderTexture rt = RenderTexture.GetTemporary(256, 256, 24);
        texture = GetRTPixels(rt);
        GetComponent<MeshRenderer>().material.SetTexture("_DecalTex", texture);
        RenderTexture.ReleaseTemporary(rt);
    }

    private Texture2D GetRTPixels(RenderTexture rt) {
        // Remember currently active render texture
        RenderTexture currentActiveRT = RenderTexture.active;

        // Set the supplied RenderTexture as the active one
        RenderTexture.active = rt;

        // The camera renders once into the texture, then its target is cleared so it draws to the
        // screen again.
        cam.targetTexture = rt;
        cam.Render();

        // Create a new Texture2D and read the RenderTexture image into it
        Texture2D tex = new Texture2D(rt.width, rt.height);
        // Reads from RenderTexture.active, so this must come after setting it to rt.
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        tex.Apply();
        cam.targetTexture = null;

        // Restore previously active render texture
        RenderTexture.active = currentActiveRT;
        return tex;
    }
}
