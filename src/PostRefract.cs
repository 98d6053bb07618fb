/*
 * Distorts the camera image with a bump texture by blitting it through the effect material on
 * every rendered frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/PostRefract")]
public class PostRefract : ImageEffectBase
{
    public RenderTexture sceneBump;
    public float power = 5f;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetTexture("_Bump", sceneBump);
        material.SetFloat("_Power", power);
        // One pixel in UV units, for example 1/1920 on a screen 1920 pixels wide.
        material.SetFloat("_XFrac", 1f/Screen.width);
        material.SetFloat("_YFrac", 1f/Screen.height);
        Graphics.Blit(source, destination, material);
    }
}
