/*
 * Something that moves through the A* graph, carrying the layers it can travel.
 */
using UnityEngine;

public interface AStarTraveller {
	int travelLayers { get; set; }
}
