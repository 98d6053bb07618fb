using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Floating score text whose size, color, opacity, speed and lifetime grow with the score.
/// </summary>
public class Floater : MonoBehaviour
{
    // 'Ups' scoring text.
    public HUDIcon text;

    // Score digits
    public List<HUDIcon> digits;

    // Names of the score digits in Master2D.
    public string[] digitNamesSmall = new string[] { "FLOATER_DIGIT0", "FLOATER_DIGIT1", "FLOATER_DIGIT2", "FLOATER_DIGIT3", "FLOATER_DIGIT4" };
    public string[] digitNamesBig = new string[] { "FLOATER_DIGIT0_BIG", "FLOATER_DIGIT1_BIG", "FLOATER_DIGIT2_BIG", "FLOATER_DIGIT3_BIG", "FLOATER_DIGIT4_BIG" };

    public float scaleRangeMin = 1.0f;
    public float scaleRangeMax = 2.0f;
    public float speedRangeMin = 10.0f;
    public float speedRangeMax = 30.0f;
    public float alphaRangeMin = 0.5f;
    public float alphaRangeMax = 0.9f;
    public float timeRangeMin = 2.0f;
    public float timeRangeMax = 3.0f;
    public float randomOffset = 3.0f;
    public float fadeTime = 0.5f;

    public Color colorRangeMin = Color.yellow;
    public Color colorRangeMax = Color.red;

    public int scoreRangeMin = 100;
    public int scoreRangeMax = 2000;

    // Alpha is the opacity as a value between 0 and 1.
    private float alpha = 0.6f;

    // Duration is the length of the effect.
    private float duration = 3.0f;

    // Cached Transform
    private Transform cachedTransform;

    // Speed the floater moves when it his launched.
    private float speed;
    
    public void Initialize(Texture2D textImage, int score)
    {
        cachedTransform = transform;

        // Find a random horizontal offset
        // for the effect.
        float randomOff = UnityEngine.Random.Range(-1.0f, 1.0f) * randomOffset;

        // Score specific percentages.
        float t = (float)(score - scoreRangeMin) / (scoreRangeMax - scoreRangeMin);            
   
        alpha = Mathf.Lerp(alphaRangeMin, alphaRangeMax, t);
        duration = Mathf.Lerp(timeRangeMin, timeRangeMax, t);

        Rect rNormal = Master2D.Rectangle("FLOATER_TEXT");
        Rect rBig = Master2D.Rectangle("FLOATER_TEXT_BIG");
        Rect r = Utils.Lerp(rNormal, rBig, t);

        r.x += randomOff;

        // Setup the text icon.
        text.rect = r;
        text.mainColor = Color.Lerp(colorRangeMin, colorRangeMax, t);
        text.alpha = alpha;

        // Each digit needs a matching entry in both name arrays; five names cover at most five
        // digits.
        for (int i = 0; i < digits.Count; i++)
        {
            rNormal = Master2D.Rectangle(digitNamesSmall[i]);
            rBig = Master2D.Rectangle(digitNamesBig[i]);
            r = Utils.Lerp(rNormal, rBig, t);

            // The same offset for text and digits keeps them lined up.
            r.x += randomOff;

            digits[i].rect = r;
            digits[i].mainColor = Color.Lerp(colorRangeMin, colorRangeMax, t);
            digits[i].alpha = alpha;
        }

        // Assign the texture.
        text.texture = textImage;

        // Write the score.
        HUDIcon.WriteDigits(digits, score);

        // Remember our speed.
        speed = Mathf.Lerp(speedRangeMax, speedRangeMin, t);

        // Kick off our movement routine.
        StartCoroutine("Run");
    }

    /// <summary>
    /// Begins moving the floater up the screen.
    /// </summary>
    private IEnumerator Run()
    {
        Timer timer = new Timer(duration);


        while (timer)
        {
            cachedTransform.Translate(0.0f, Time.deltaTime * speed, 0.0f);
            yield return null;
        }

        // After the full-opacity time, it keeps rising while it fades out over fadeTime.
        timer = new Timer(fadeTime);

        while (timer)
        {
            // Fade the image.
            cachedTransform.Translate(0.0f, Time.deltaTime * speed, 0.0f);
            text.alpha = Mathf.Lerp(alpha, 0.0f, timer.progress);
            for (int i = 0; i < digits.Count; i++)
                digits[i].alpha = Mathf.Lerp(alpha, 0.0f, timer.progress);

            yield return null;
        }

        Destroy(gameObject);
    }
}
