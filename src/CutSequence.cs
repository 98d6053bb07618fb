/*
 * Base for scripted sequences whose Play starts them and returns a Coroutine that callers can
 * yield on.
 */
using UnityEngine;

public abstract class CutSequence : MonoBehaviour {
    
    public abstract Coroutine Play();
}
