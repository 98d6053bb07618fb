/// <summary>
/// States an enemy AI can be in, from asleep to disabled.
/// </summary>
public enum AIState {
	asleep,
	idle,
	hostile,
	dead,
	leash,
	disabled,
}
