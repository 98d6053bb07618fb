/// <summary>
/// How an AI agent moves: standing still, walking or running.
/// </summary>
public enum AIMoveType {
	stand, walk, run
}
