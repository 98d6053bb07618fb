/*
 * Lazily created singleton that forwards a shake to every loaded MonoBehaviour implementing
 * Shakable, with strength falling off linearly over fallOffDistance. Disabling it clears the
 * instance, so the next access creates a new one.
 */
using UnityEngine;

public class Shaker : MonoBehaviour
{
    private static Shaker _instance = null;

    public static Shaker instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("Shaker");
                _instance = go.AddComponent(typeof(Shaker)) as Shaker;
            }

            return _instance;
        }
    }

    void OnDisable()
    {
        _instance = null;
    }


    void ShakeAll(float power, Vector3 location, float fallOffDistance)
    {
        var shakees = (MonoBehaviour[])FindObjectsOfType(typeof(MonoBehaviour));
        foreach (var shakee in shakees)
        {
            if (shakee is Shakable)
            {
                var s = (Shakable)shakee;
               	// Example: power 2, fallOffDistance 10 and distance 4 give 2 × 0.6 = 1.2; at
               	// distance 10 or more the result is 0 and the object is skipped.
               	float shakePower = power * (1 - Mathf.Clamp01((location - shakee.transform.position).magnitude / fallOffDistance));
                if (shakePower > 0)
                {
                    s.Shake(shakePower);
                }
            }
        }
    }

    public static void Shake(float power, Vector3 location, float fallOffDistance)
    {
        instance.ShakeAll(power, location, fallOffDistance);
    }

}
