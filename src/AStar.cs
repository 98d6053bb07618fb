using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A* search over AStarNodes: the cheapest path by the nodes' step costs, guided by their
/// estimates, entering only nodes that the traveller may move to.
/// </summary>
public class AStar
{
    /// <summary>
    /// The nodes from start to goal, both included; null when either is missing or the goal
    /// cannot be reached.
    /// </summary>
    public List<AStarNode> GetPath(NavigationPolygon start, NavigationPolygon goal, AStarTraveller traveller)
    {
        if (start == null || goal == null) return null;

        List<AStarNode> open = new List<AStarNode>();
        List<AStarNode> closed = new List<AStarNode>();
        Dictionary<AStarNode, AStarNode> cameFrom = new Dictionary<AStarNode, AStarNode>();
        // Cost so far, and that cost plus the estimate to the goal.
        Dictionary<AStarNode, float> cost = new Dictionary<AStarNode, float>();
        Dictionary<AStarNode, float> total = new Dictionary<AStarNode, float>();

        open.Add(start);
        cost[start] = 0f;
        total[start] = start.EstimatedDistanceTo(goal);

        while (open.Count > 0)
        {
            AStarNode current = open[0];
            foreach (AStarNode node in open)
            {
                if (total[node] < total[current]) current = node;
            }

            if (current == goal)
            {
                AStarNode step = goal;
                List<AStarNode> path = new List<AStarNode>();
                path.Add(step);
                while (cameFrom.TryGetValue(step, out step))
                {
                    path.Insert(0, step);
                }
                return path;
            }

            open.Remove(current);
            closed.Add(current);

            AStarNode previous;
            cameFrom.TryGetValue(current, out previous);

            foreach (AStarNode next in current.neighbours)
            {
                if (closed.Contains(next) || !current.CanMoveTo(next, traveller)) continue;

                float nextCost = cost[current] + current.DistanceTo(next, previous, traveller);
                float known;
                if (cost.TryGetValue(next, out known) && known <= nextCost) continue;

                cameFrom[next] = current;
                cost[next] = nextCost;
                total[next] = nextCost + next.EstimatedDistanceTo(goal);
                if (!open.Contains(next)) open.Add(next);
            }
        }
        return null;
    }
}
