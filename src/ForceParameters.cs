/*
 * Waits at startup for Support to report parameters, logging before and after, then loads the next
 * scene in build order.
 */
using System.Collections;
using UnityEngine;
public class ForceParameters : MonoBehaviour
{
    private IEnumerator Start()
    {
        Debug.Log("SETUP: Waiting for params...");
        yield return Support.WaitForParameters();
        Debug.Log("SETUP: params received. Proceeding to next scene...");
        Utils.LoadScene(Application.loadedLevel + 1);
        yield break;
    }
}
