using UnityEngine;

/// <summary>
/// Marks where a character's head is for other scripts.
/// </summary>
public class HeadLink : MonoBehaviour {

    // Link to the head of the character.
    public Transform head;

}
