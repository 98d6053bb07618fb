/*
 * Blends a tinted monochrome filter over the camera image and fades the blend amount up or down
 * with coroutines. Setting showEffect starts a fade toward maxBlend or minBlend, and each rendered
 * frame passes the current blend and color offset to the material. When minBlend is zero, the
 * component is enabled before fading in and disabled after fading out, so it stops filtering while
 * hidden.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Sepia Tone")]
public class MonochromeEffect : ImageEffectBase
{
	public float minBlend;
	
	private float blend;
    
    private bool _showEffect;
    public float fadeInTime = 0.5f;
    public float fadeOutTime = 0.5f;

    public float maxBlend = 1f;
    public Vector4 colorOffset = new Vector4(0.191f, -0.054f, -0.221f, 0f);

    void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetFloat ("_Blend", blend);
		material.SetVector ("_Color", colorOffset);
		Graphics.Blit (source, destination, material);
	}
    
    public bool showEffect
    {
        get
        {
            return _showEffect;
        }
        set
        {
            // Only a change starts a fade, so setting the same value twice does not restart one.
            if (value != _showEffect)
            {
                _showEffect = value;                
                if (_showEffect)
                {
                    SwitchOn();   
                }
                else
                {
                    SwitchOff();   
                }
            }
        }   
    }
    
    public void SwitchOn()
    {
        if (minBlend == 0)
        {
            enabled = true;   
        }        
        
        this.StopAllCoroutines();
        StartCoroutine(FadeTo(maxBlend, fadeInTime));
    }
    
    public void SwitchOff()
    {
        StopAllCoroutines();
        StartCoroutine(FadeOut());
    }
    
    IEnumerator FadeOut()
    {
        yield return StartCoroutine(FadeTo(minBlend, fadeOutTime));
        if (minBlend == 0)
        {
            enabled = false;   
        }
    }
    
    IEnumerator FadeTo(float to, float duration)
    {
        float from = blend;
        
        // The duration scales with the distance to cover: fading from 0.5 to 1 with a fadeInTime
        // of 0.5 takes 0.25 seconds.
        var timer = new Timer(Mathf.Abs(to - from) * duration, true);
        while (timer)
        {
            blend = Mathf.Lerp(from, to, timer.progress);
            yield return null;
        }
        
        blend = to;
	}
}
