/*
 * Starts its effect on the object tagged RefractionSystem and waits for it to finish. If another
 * effect is running, it waits one frame instead, then destroys its GameObject either way.
 */
using UnityEngine;

using System.Collections;

public class RefractionEffect : MonoBehaviour
{
    public Effect effectType;

	private IEnumerator Start()
    {
        GameObject go = GameObject.FindWithTag("RefractionSystem");
        yield return go.GetComponent<RefractionControl>().StartEffect(effectType.ToString());
        Utils.SafeDestroy(gameObject);
	}
}
