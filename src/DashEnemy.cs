using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

/// <summary>
/// Moves its parent with grid pathfinding. It chases the player, plunges when within 2 units, then
/// runs a reversed search for dashCooldown seconds before chasing again.
/// </summary>
public class DashEnemy : MonoBehaviour {
    [SerializeField] private EnemyScript enemy;

    private Transform seeker;
    private Transform target;
    /// <summary>
    /// The default value is FollowingPlayer, so the enemy starts chasing.
    /// </summary>
    private State state;
    private EnemyScript enemyScript;
    private Grid grid;

    private Vector2 movement;
    private Vector2 attackDirection;
    private float dashTimer;

    private float dashCooldown = 5f;
    private float plungeRadius = 1.5f;
    private float plungeMultiplier = 3f;
    private float accelerationEnemy;
    private float damageEnemyLower;
    private float damageEnemyUpper;

    public enum State {
        FollowingPlayer,
        AvoidingPlayer,
    }

    void Awake() {
        // A Grid component has to sit on this same GameObject.
        grid = GetComponent<Grid>();
    }

    public void Start() {
        enemyScript = enemy.GetComponent<EnemyScript>();

        // Cache the parent transform
        seeker = transform.parent.transform;
        target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        accelerationEnemy = enemyScript.GetAcceleration();
        damageEnemyLower = enemyScript.GetDamageLower();
        damageEnemyUpper = enemyScript.GetDamageUpper();
    }

    public void Update() {
        // After the player's death there is no one left to chase.
        if (target == null) {
            return;
        }
        switch (state) {
            case State.FollowingPlayer:
                FindPath(seeker.position, target.position);
                break;
            case State.AvoidingPlayer:
                FindFurtherestPath(seeker.position, target.position);
                dashTimer -= Time.deltaTime;
                if (dashTimer < 0f) {
                    state = State.FollowingPlayer;
                }
                break;
        }
    }

    void FixedUpdate() {
        RaycastHit2D hit = Physics2D.Raycast(enemy.transform.position, -Vector2.up);
        // The plunge runs only in FixedUpdate while following. After one step the state switches
        // to avoiding, so each engagement is a single frame.
        if (state == State.FollowingPlayer && Vector2.Distance(enemy.transform.position, target.position) <= 2f) {
            movement = enemyScript.GetMovement();
            attackDirection = movement;
            ProcessPlunge();
        }
    }

    void FindPath(Vector2 startPos, Vector2 targetPos) {
        // Convert world positions to grid nodes
        Node startNode = grid.WorldPositionToGrid(startPos);
        Node targetNode = grid.WorldPositionToGrid(targetPos);

        if (startNode == null || targetNode == null) {
            Debug.LogWarning("Could not find valid path nodes for the given positions");
            return;
        }

        // Open set and closed set for A* algorithm
        List<Node> openSet = new List<Node>();
        HashSet<Node> closedSet = new HashSet<Node>();

        // Add the start node to the open set
        openSet.Add(startNode);

        while (openSet.Count > 0) {
            // Linear scan for the node with the lowest fCost, ties going to the lower hCost. This
            // is O(n) per step.
            Node currentNode = openSet[0];
            for (int i = 1; i < openSet.Count; i++) {
                // Find node in open set with lowest fCost (gCost + hCost)
                if (openSet[i].fCost < currentNode.fCost ||
                    (openSet[i].fCost == currentNode.fCost && openSet[i].hCost < currentNode.hCost)) {
                    currentNode = openSet[i];
                }
            }

            // Move current node to closed set
            openSet.Remove(currentNode);
            closedSet.Add(currentNode);

            // Check if we've reached the target
            if (currentNode == targetNode) {
                Retrace(startNode, targetNode);
                return;
            }

            // Examine neighbours of current node
            foreach (Node neighbour in grid.NeighboursNodes(currentNode)) {
                // Skip if neighbour is not walkable or already evaluated
                if (!neighbour.walkable || closedSet.Contains(neighbour)) {
                    continue;
                }

                // Calculate new path cost to neighbour
                int newCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour);
                
                // If new path is shorter or neighbour not in open set
                if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour)) {
                    // Update neighbour's costs and parent
                    neighbour.gCost = newCostToNeighbour;
                    neighbour.hCost = GetDistance(neighbour, targetNode);
                    neighbour.parent = currentNode;

                    // Add to open set if not already there
                    if (!openSet.Contains(neighbour)) {
                        openSet.Add(neighbour);
                    }
                }
            }
        }
    }

    void FindFurtherestPath(Vector2 startPos, Vector2 targetPos) {
        // Convert world positions to grid nodes
        Node startNode = grid.WorldPositionToGrid(startPos);
        Node targetNode = grid.WorldPositionToGrid(targetPos);

        if (startNode == null || targetNode == null) {
            Debug.LogWarning("Could not find valid path nodes for the given positions");
            return;
        }

        // Open set and closed set for furthest path
        List<Node> openSet = new List<Node>();
        HashSet<Node> closedSet = new HashSet<Node>();

        // Add the start node to the open set
        openSet.Add(startNode);

        while (openSet.Count > 0) {
            Node currentNode = openSet[0];
            for (int i = 1; i < openSet.Count; i++) {
                // Find node with highest fCost for furthest path
                if (openSet[i].fCost > currentNode.fCost ||
                    (openSet[i].fCost == currentNode.fCost && openSet[i].hCost > currentNode.hCost)) {
                    currentNode = openSet[i];
                }
            }

            // Move current node to closed set
            openSet.Remove(currentNode);
            closedSet.Add(currentNode);

            // Check if we've reached the target
            if (currentNode == targetNode) {
                Retrace(startNode, targetNode);
                return;
            }

            // Examine neighbours of current node
            foreach (Node neighbour in grid.NeighboursNodes(currentNode)) {
                // Skip if neighbour is not walkable or already evaluated
                if (!neighbour.walkable || closedSet.Contains(neighbour)) {
                    continue;
                }

                // Calculate new path cost to neighbour
                int newCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour);
                
                // If new path is longer or neighbour not in open set
                if (newCostToNeighbour > neighbour.gCost || !openSet.Contains(neighbour)) {
                    // Update neighbour's costs and parent
                    neighbour.gCost = newCostToNeighbour;
                    neighbour.hCost = GetDistance(neighbour, targetNode);
                    neighbour.parent = currentNode;

                    // Add to open set if not already there
                    if (!openSet.Contains(neighbour)) {
                        openSet.Add(neighbour);
                    }
                }
            }
        }
    }

    // Retrace path from target node back to start node
    void Retrace(Node startNode, Node endNode) {
        List<Node> path = new List<Node>();
        Node currentNode = endNode;
        // Follows parent links back from the end node. This requires a complete chain to the start
        // node.
        while (currentNode != startNode) {
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }
        path.Reverse();
        // Only grid.path is set here, and whatever moves the seeker uses that result.
        grid.path = path;
    }

    // Calculate distance between two nodes allowing diagonal movement
    int GetDistance(Node nodeA, Node nodeB) {
        int dstX = Mathf.Abs(nodeA.gridX - nodeB.gridX);
        int dstY = Mathf.Abs(nodeA.gridY - nodeB.gridY);

        // 14 approximates sqrt(2) for diagonal steps and 10 stands for 1 straight step
        if (dstX > dstY) {
            // For example, dx 3 and dy 1 gives 14*1 + 10*2 = 34.
            return 14 * dstY + 10 * (dstX - dstY);
        }
        return 14 * dstX + 10 * (dstY - dstX);
    }

    void ProcessPlunge()
    {
        enemy.transform.Translate(attackDirection * Time.deltaTime * accelerationEnemy * plungeMultiplier);
        
        Collider2D[] hitPlayers = Physics2D.OverlapCircleAll(enemy.transform.position, plungeRadius);
        foreach (Collider2D player in hitPlayers)
        {
            // This compares against this component's object rather than the enemy's, so the
            // enemy's own collider is not skipped.
            if (player.gameObject == gameObject)
            {
                continue;
            }
            
            DefensiveStats playerStats = player.GetComponent<DefensiveStats>();
            MovementScript playerMovement = player.GetComponent<MovementScript>();

            if (playerStats != null && playerMovement != null && !playerMovement.IsInvincible())
            {
                int damage = Random.Range((int)damageEnemyLower, (int)damageEnemyUpper + 1);
                playerMovement.IsHit(attackDirection);
                playerStats.ChangeHealth(damage, false);
                Debug.Log(damage);
            }
        }
        // The switch to avoidance is unconditional, whether or not anything was hit.
        state = State.AvoidingPlayer;
        dashTimer = dashCooldown;
    }
}
