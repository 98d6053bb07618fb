/*
 * Common base for asynchronous requests. A caller yields on the Coroutine that Start returns, then
 * reads `result`, which holds whatever DoHandle stored in `_result`.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public abstract class Request<T> {
    protected T _result;

    protected abstract IEnumerator DoHandle();

    protected Request() {}

    public T result {
        get {
            return _result;
        }
    }

    /// <summary>
    /// Each call runs DoHandle again on Coroutines.Run.
    /// </summary>
    public Coroutine Start() {
        return Coroutines.Run(DoHandle());
    }
}
