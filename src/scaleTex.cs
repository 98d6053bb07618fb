/*
 * Eases the material's vertical texture scale from 0.2 toward 1, closing about 5 × deltaTime of
 * the remaining gap each frame.
 */
using UnityEngine;

public class scaleTex : MonoBehaviour
{
    private float ytex = 0.2f;

    private void Update()
    {
        ytex = Mathf.Lerp(ytex, 1.0f, Time.deltaTime * 5.0f);
        renderer.material.mainTextureScale = new Vector2(1, ytex);
    }
}
