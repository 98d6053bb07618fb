using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Receives the items the player picks up during the level
/// and applies their effects.
/// </summary>
public class Inventory : MonoBehaviour
{	
    public string pickupCherrySound = "pickuphealth";
    public string pickupShieldSound = "pickupshield";
	
    private PlayerControl player;
    private Scoring scoring;
		
    /// <summary>
    /// Stays disabled until level setup is done, so the references below are ready before use.
    /// </summary>
    IEnumerator Start()
    {
        // Wait for initialization to finish.
        this.enabled = false;			
        yield return LevelInitialization.WaitUntilReady();			
        this.enabled = true;
		
        // Locate scoring reference.
        GameObject go = GameObject.FindWithTag("Scoring");
		
        if (go)		
            scoring = go.GetComponent<Scoring>();

        player = GetComponent<PlayerControl>();
    }

    /// <summary>
    /// Determine if the player is capable of picking up the prospective item.
    /// </summary>
    public bool CanPickup(PickupItem.Type itemType)
    {
        // A shield is refused while the player is already immune; every other item can be picked
        // up.
        if (itemType == PickupItem.Type.shield && player && player.immune)
            return false;
        else
            return true;
    }
    
    /// <summary>
    /// Receives a pickup item, does something with it, awards
    /// a baller amount of points!
    /// </summary>
    /// <param name="itemType">The item pickup that is being received.</param>
    public void ReceiveItem(PickupItem.Type itemType)
    {
        switch (itemType)
        {
            case PickupItem.Type.cherry:
                GetComponent<CharacterStats>().HealthBoost();
                ManagedAudio.GetClip(pickupCherrySound).PlayOnce();
                break;

            case PickupItem.Type.shield:
                player.Immunity();
                ManagedAudio.GetClip(pickupShieldSound).PlayOnce();
                break;
        }

        // Scoring is used without a null check, so a Scoring-tagged object must exist.
        scoring.ScoreEvent(new Scoring.Type(Scoring.Classification.pickupItem, Scoring.EnemyType.player, Scoring.MoveType.heal, 0.0f));
    }
}
