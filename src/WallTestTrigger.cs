/*
 * Any trigger entry sends HitWall to the parent object.
 */
using UnityEngine;

public class WallTestTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider c)
    {
        transform.parent.SendMessage("HitWall");
    }
}
