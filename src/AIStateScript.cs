/*
 * Behaviour for one AI state: it names the state it handles and is told when that state is entered
 * and left.
 */
using UnityEngine;

public interface AIStateScript {
	AIState implementsState { get; }
	void Enter();
	void Exit();
}
