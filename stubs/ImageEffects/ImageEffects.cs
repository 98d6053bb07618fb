// Stand-in for the image-effects helper of the engine maker's standard effects package, written
// from its callers (TwirlEffect, VortexEffect). RenderDistortion hands the distortion's settings
// to the material and blits the source through it.
using UnityEngine;

public static class ImageEffects
{
    /// <summary>
    /// Sets _RotationMatrix to a rotation by angle degrees about the screen normal, and
    /// _CenterRadius to (center.x, center.y, radius.x, radius.y) in UV units, then blits with the
    /// material. The horizontal radius is divided by the source's aspect, so the distorted area is
    /// round on a wide screen rather than stretched with it.
    /// </summary>
    public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
    {
        float aspect = source.height > 0 ? (float)source.width / source.height : 1f;
        Matrix4x4 rotation = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one);
        material.SetMatrix("_RotationMatrix", rotation);
        material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x / aspect, radius.y));
        Graphics.Blit(source, destination, material);
    }
}
