/*
 * Graph node used by A* search. It gives its neighbours, whether a traveller may step to one, the
 * step cost and a goal estimate.
 */
using UnityEngine;
using System.Collections.Generic;

public interface AStarNode {
	List<AStarNode> neighbours { get; }
	
	bool CanMoveTo(AStarNode neighbour, AStarTraveller traveller);
	/// <summary>
	/// The step cost can depend on the previous node and on the traveller.
	/// </summary>
	float DistanceTo(AStarNode neighbour, AStarNode comingFrom, AStarTraveller traveller);
	float EstimatedDistanceTo(AStarNode goal);
}
