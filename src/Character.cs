/*
 * Gives other scripts one place to reach a character's parts: each property finds its component on
 * this object or its children on first use and caches it, and Broadcast sends a message to every
 * script under the character.
 */
using UnityEngine;

public class Character : MonoBehaviour 
{
    private CharacterStats _stats;

	private CharacterMovementAnimation _movementAnimation;
	
	private CharacterAttackState _attackState;
	
	private CharacterController _controller;
	
	private AnimationProperties _properties;

    private Animation _animation;

    public bool grounded = true;

    #region Properties
    /// <summary>
    /// The search repeats only while the cache is null, so a component that is absent is searched
    /// for again on every access and null is returned.
    /// </summary>
    public CharacterStats stats
    {
        get
        {
            if (_stats == null)
            {
                _stats = GetComponentInChildren<CharacterStats>();
            }

            return _stats;
        }
    }

    public CharacterMovementAnimation movementAnimation
    {
        get
        {
			if(_movementAnimation == null)
			{
				_movementAnimation = GetComponentInChildren<CharacterMovementAnimation>();
			}
			
			return _movementAnimation;
        }
    }
	
	public CharacterAttackState attackState
	{
		get
		{
			if(_attackState == null)
			{
				_attackState = GetComponentInChildren<CharacterAttackState>();
			}
			
			return _attackState;
		}
	}
	
	
	public CharacterController controller
	{
		get
		{
			if(_controller == null)
			{
				_controller = GetComponentInChildren<CharacterController>();
			}
			
			return _controller;
		}
	}
	
	public AnimationProperties properties
	{
		get
		{
			if(_properties == null)
			{
				_properties = GetComponentInChildren<AnimationProperties>();
			}
			
			return _properties;
		}
	}

    public Animation animation
    {
        get
        {
            if (_animation == null)
            {
                _animation = GetComponentInChildren<Animation>();
            }

            return _animation;
        }
    }
	#endregion 
	
	public void Broadcast(string message)
	{
		Broadcast(message, null);
	}
	
	/// <summary>
	/// DontRequireReceiver means nothing fails when no script handles the message, and the
	/// gameObject check skips the call once the object has been destroyed.
	/// </summary>
	public void Broadcast(string message, object arg)
	{
		if(gameObject)
		{
			gameObject.BroadcastMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
