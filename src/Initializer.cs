/*
 * Base for setup steps whose Initialize coroutine LevelInitialization runs in turn.
 */
using UnityEngine;
using System.Collections;

public abstract class Initializer : MonoBehaviour
{
    public abstract IEnumerator Initialize();
}
