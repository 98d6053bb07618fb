/*
 * Abstract component whose subclasses start and stop fighting a navigator target, each as a
 * coroutine.
 */
using UnityEngine;

public abstract class AICombat : MonoBehaviour 
{
    public abstract Coroutine StartFighting(Navigator target);
    public abstract Coroutine StopFighting();
}
