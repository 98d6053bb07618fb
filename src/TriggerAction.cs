/// <summary>
/// What a trigger does to its targets: activate or deactivate.
/// </summary>
public enum TriggerAction {
	activate, deactivate
}
