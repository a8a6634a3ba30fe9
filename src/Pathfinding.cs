/*
 * Runs an A* search every frame from the parent object's position to the object tagged Player and
 * hands the resulting cell list to the Grid on the same object. The nodes are the grid's own
 * shared objects, so each search writes its costs and parent links onto them. The open set is a
 * plain list scanned for the lowest f cost, with ties going to the lower h cost.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pathfinding : MonoBehaviour
{
    private Transform seeker;
    private Transform target;

    private Grid grid;

    private void Awake()
    {
        grid = GetComponent<Grid>();
    }
    public void Start()
    {
        seeker = transform.parent.transform;
        target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
    }
    public void Update()
    {
        // After the player's death there is no one left to chase.
        if (target == null)
        {
            return;
        }
        FindPath(seeker.position, target.position);
    }
    private void FindPath(Vector2 startPos, Vector2 targetPos)
    {
        Node _startNode = grid.WorldPositionToGrid(startPos);
        Node _targetNode = grid.WorldPositionToGrid(targetPos);

        // Null comes back while the grid has not been built yet.
        if(_startNode == null || _targetNode == null)
        {
            Debug.LogWarning("Could not find valid path nodes for the given positions");
            return;
        }

        List<Node> _openSet = new List<Node>();
        HashSet<Node> _closedSet = new HashSet<Node>();

        _openSet.Add(_startNode);

        // If the open set empties without reaching the target, nothing is written and grid.path
        // keeps the last path found.
        while (_openSet.Count > 0)
        {
            Node _node = _openSet[0];
            for(int i = 1; i < _openSet.Count; i++)
            {
                if(_openSet[i].fCost < _node.fCost || _openSet[i].fCost == _node.fCost && _openSet[i].hCost < _node.hCost)
                {
                    _node = _openSet[i];
                }
            }
            _openSet.Remove(_node);
            _closedSet.Add(_node);

            if(_node == _targetNode)
            {
                Retrace(_startNode, _targetNode);
                return;
            }

            foreach(Node neighbour in grid.NeighboursNodes(_node))
            {
                if(!neighbour.walkable || _closedSet.Contains(neighbour))
                {
                    continue;
                }
                int _movCostNeighbor = _node.gCost + GetDistance(_node, neighbour);
                // A neighbour not yet in the open set is always scored, so values left on it from
                // an earlier search are overwritten.
                if(_movCostNeighbor < neighbour.gCost || !_openSet.Contains(neighbour))
                {
                    neighbour.gCost = _movCostNeighbor;
                    neighbour.hCost = GetDistance(neighbour, _targetNode);
                    neighbour.parent = _node;

                    if(!_openSet.Contains(neighbour))
                    {
                        _openSet.Add(neighbour);
                    }
                }
            }
        }
    }

    private void Retrace(Node startNode, Node endNode)
    {
        List<Node> _path = new List<Node>();
        Node _currNode = endNode;
        // The start node is left out and the target kept; when start and target share a cell, the
        // path is empty.
        while(_currNode != startNode)
        {
            _path.Add(_currNode);
            _currNode = _currNode.parent;
        }
        _path.Reverse();

        grid.path = _path;
    }

    private int GetDistance(Node nodeA, Node nodeB)
    {
        int _distX = Mathf.Abs(nodeA.gridX - nodeB.gridX);
        int _distY = Mathf.Abs(nodeA.gridY - nodeB.gridY);
        if(_distX > _distY)
        {
            // Diagonal steps cost 14 and straight ones 10. Example: dx 3 and dy 1 give 14 + 20 =
            // 34.
            return 14 * _distY + 10 * (_distX - _distY);
        }
        return 14 * _distX + 10 * (_distY - _distX);
    }
}
