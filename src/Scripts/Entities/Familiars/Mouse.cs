/*
 * Walks a familiar along a queue of path nodes across a room's floors and walls. climbPoints
 * splits the span between the two walls into evenly spaced x positions, and the Calculate methods
 * enqueue Node targets built from them. Each frame Move heads toward current; once current is
 * finished it dequeues the next node, first planning more nodes if the queue is empty. Near a wall
 * the sprite rotates to 90 degrees. Crossing to the other side of a floor plays a climb-over
 * animation with per-frame y offsets. An EnemyDetector child calls OnEnemyDetected, which starts a
 * bite whose damage window follows animation frames, and some hits spawn ectoplasm pickups. spawn
 * picks the start point and enables movement, and despawn only stops movement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Mouse : Familiar, IEnemyDetectorAttachment {
    /// <summary>
    /// One path target: its floor index, its index into climbPoints, whether it lies on the top or
    /// bottom side of that floor, whether it sits at a wall, whether reaching it leads to a floor
    /// change, and whether the mouse has arrived.
    /// </summary>
    [Serializable]
    public class Node
    {
        public bool top;
        public bool wall;
        public int xPoint;
        public int floor;
        public bool changeFloor;
        public bool finished;
        public Vector2 position;
    }

    public enum State
    {
        UPDATE,
    }

    /// <summary>
    /// TOP_OFFSET and BOTTOM_OFFSET are added to a floor's y to get its top or bottom side.
    /// OUTSIDE_AREA is the off-screen spawn x, WALL_X is the x of each wall, and DIVIDERS is the
    /// number of gaps between climb points.
    /// </summary>
    public const float TOP_OFFSET = 0;
    public const float BOTTOM_OFFSET = -0.25f;
    public const float OUTSIDE_AREA = 3;
    public const float WALL_X = 2.3125f;
    public const float DIVIDERS = 5;
    /// <summary>
    /// SPEED and ROTATE_SPEED are scaled by GameTime.delta. ROTATE_SPEED is also the 90 degree
    /// target angle used when the mouse is on a wall.
    /// </summary>
    public const float SPEED = 0.75f;
    public const float ROTATE_SPEED = 90f;
    public const float DISTANCE_TO_WALL_BEFORE_ROTATE = 0.25f;
    public const float DISTANCE_TO_FINISH_TARGET = 0.1f;

    /// <summary>
    /// OnEnemyDetected starts a bite only when canMove is set and none of attacking, turning,
    /// switchingFloors or rotating is.
    /// </summary>
    public bool canMove = false;
    public bool turning = false;
    public bool attacking = false;
    public bool rotating = false;    

    /// <summary>
    /// Move pulls the next target from this queue into current, keeping the old one in previous.
    /// </summary>
    public Queue<Node> nodes;
    public List<float> climbPoints;
    public Node previous;
    public Node current;

    public bool switchingFloors = false;

    public float targetScale;
    private bool playedAttackSFX = false;
    private EnemyDetector enemyDetector;

    /// <summary>
    /// Color of the debug line in update; it is set to blue, red or green depending on which
    /// planner last ran.
    /// </summary>
    private Color lineColor = Color.yellow;

    public override void initialize()
    {
        base.initialize();

        attacking = false;
        turning = false;
        canMove = false;
        switchingFloors = false;
        rotating = false;
        rotation = 0;
        scaleX = 1;
        damager.active = false;

        nodes = new Queue<Node>();
        // The room is 4.625 wide, so the gap is 0.925. i runs 0 to 5, which gives six points:
        // 2.3125, 1.3875, 0.4625, -0.4625, -1.3875 and -2.3125. Index 0 is the right wall and the
        // last index is the left wall.
        float roomSize = WALL_X * 2;
        float size = roomSize / DIVIDERS;

        climbPoints = new List<float>();
        for(int i = 0; i <= DIVIDERS; i++)
        {
            climbPoints.Add(WALL_X - (size * i));
        }

        // The detector must be a child of this object; setting attachment lets it call
        // OnEnemyDetected on this mouse.
        enemyDetector = GetComponentInChildren<EnemyDetector>();
        enemyDetector.attachment = this;

        m_states.Add(State.UPDATE, new MouseUpdateState(this));
    }

    public override List<EntityPrefabDependency> GetPrefabDependencies()
    {
        return new List<EntityPrefabDependency>()
        {
            new EntityPrefabDependency("EctoplasmPhysicsBody", 5),
        };
    }
        
	/// <summary>
	/// A bite plays only while the mouse is moving freely. playedAttackSFX is reset here so
	/// UpdateAttack plays the bite sound once per attack.
	/// </summary>
	public void OnEnemyDetected()
    {
        if (canMove && !attacking && !turning && !switchingFloors && !rotating)
        {
            attacking = true;
            playedAttackSFX = false;

            animator.Play("bite");
            AudioController.Play("MousseSqueak1");
        }
    }

    /// <summary>
    /// The start node is marked finished, so the first Move call dequeues the planned node right
    /// away. scaleY flips the sprite upside down for the bottom side.
    /// </summary>
    public void CalculateStartingPoint()
    {
        current = GetStartingPoint();
        position = current.position;
        current.finished = true;
        scaleY = current.top ? 1 : -1;
        CalculatePathFromWall();
    }

    /// <summary>
    /// On floors 0 and 4 the target is always the opposite wall. On other floors it is a random
    /// index: from index 0, Random.Range(1, 6) gives 1 to 5; from any other index, Random.Range(0,
    /// 5) gives 0 to 4. So a mouse at a wall never targets the wall it stands on.
    /// </summary>
    public void CalculatePathFromWall()
    {
        int xPoint;
        if (current.floor == 0)
        {
            xPoint = current.xPoint > 0 ? 0 : climbPoints.Count - 1;
        }
        else if (current.floor == 4)
        {
            xPoint = current.xPoint > 0 ? 0 : climbPoints.Count - 1;
        }
        else
        {
            int randomMin = current.xPoint == 0 ? 1 : 0;
            xPoint = UnityEngine.Random.Range(randomMin, current.xPoint == 0 ? climbPoints.Count : climbPoints.Count - 1);
        }

        Node randomPathPoint = new Node()
        {
            position = new Vector2(climbPoints[xPoint], current.position.y),
            top = current.top,
            floor = current.floor,
            xPoint = xPoint,
            wall = xPoint == 0 || xPoint == climbPoints.Count - 1,
            changeFloor = xPoint == 0 || xPoint == climbPoints.Count - 1
        };

        // A wall target ends this plan. An interior target is followed by its climb point on the
        // other side of the same floor, and Move turns that pair into a climb-over.
        nodes.Enqueue(randomPathPoint);

        if (!randomPathPoint.wall)
        {
            nodes.Enqueue(GetClimbPointNode(randomPathPoint));            
        }
    }

    public void CalculatePathFromMiddle()
    {
        // Picks either wall with even odds. The node is marked changeFloor, so reaching it leads
        // to CalculatePathToNextFloor.
        int xPoint = UnityEngine.Random.value > 0.5f ? 0 : climbPoints.Count - 1;

        Node randomPathPoint = new Node()
        {
            position = new Vector2(climbPoints[xPoint], current.position.y),
            top = current.top,
            floor = current.floor,
            xPoint = xPoint,
            wall = true,
            changeFloor = true
        };

        nodes.Enqueue(randomPathPoint);
    }

    public void CalculatePathToNextFloor()
    {
        int floor = current.floor;
        // The range starts one floor up when on the top side and one floor down otherwise. top is
        // then true only when the chosen floor is below the current one. For example, from the top
        // of floor 2 a draw of 3 gives top false, so the mouse arrives on the bottom side of floor
        // 3.
        floor = UnityEngine.Random.Range(current.floor + (current.top ? 1 : -1), current.top ? 5 : 0);
        bool top = current.floor > floor;

        Node nextFloor = new Node()
        {
            position = new Vector2(climbPoints[current.xPoint], m_gameController.currentRoom.getFloorYPos(floor) + (top ? 0 : BOTTOM_OFFSET)),
            top = top,
            floor = floor,
            xPoint = current.xPoint,
            wall = true,
            changeFloor = false
        };

        nodes.Enqueue(nextFloor);
    }

    /// <summary>
    /// Attacking takes priority over moving. When neither applies, the idle animation is restarted
    /// only if another animation is playing.
    /// </summary>
    public override void update(float p_deltaTime)
    {
        if (!active)
        {
            return;
        }

        base.update(p_deltaTime);

        if (attacking)
        {
            UpdateAttack();
        }
        else if (canMove)
        {
            Move();
        }
        else if(!animator.CurrentAnimationName.Equals("idle"))
        {
            animator.Play("idle");
        }

        Debug.DrawLine(previous.position, current.position, lineColor);
    }

    /// <summary>
    /// The sound plays once at frame 3, the damager is on from frame 7 until frame 9, and frame 11
    /// ends the bite and returns to idle.
    /// </summary>
    public void UpdateAttack()
    {
        if(animator.CurrentFrame == 3 &&
            !playedAttackSFX)
        {
            playedAttackSFX = true;
            AudioController.Play("MousseBite");
        }

        if (animator.CurrentFrame == 7)
        {
            damager.active = true;
        }

        if(animator.CurrentFrame == 9)
        {
            damager.active = false;
        }

        if(animator.CurrentFrame == 11)
        {
            attacking = false;
            animator.Play("idle");
        }
    }

    public void Move()
    {
        // Runs once per reached node. Planning depends on the kind of node just reached:
        // changeFloor goes to another floor, a wall goes across the floor, and anything else goes
        // back to a wall.
        if (current.finished)
        {
            if (nodes.Count == 0)
            {
                if (current.changeFloor)
                {
                    lineColor = Color.blue;
                    CalculatePathToNextFloor();
                }
                else if (current.wall)
                {
                    lineColor = Color.red;
                    CalculatePathFromWall();
                }
                else
                {
                    lineColor = Color.green;
                    CalculatePathFromMiddle();
                }
            }

            previous = current;
            current = nodes.Dequeue();
                        
            // A turn is considered only from idle and only when the next target has a different x.
            // turning stays false if the mouse already faces that way, but the turn animation
            // still starts.
            if (animator.CurrentAnimationName.Equals("idle"))
            {
                if(Mathf.Abs(position.x - current.position.x) > float.Epsilon)
                {
                    targetScale = current.position.x - position.x > 0 ? 1 : -1;
                    turning = Mathf.Abs(scaleX - targetScale) > float.Epsilon;
                    animator.Play("turn");
                }
            }

            switchingFloors = false;
            // Two interior climb points on opposite sides are exactly the pair that
            // GetClimbPointNode creates, so this climbs over the floor instead of walking, and any
            // pending turn is dropped.
            if(current.xPoint > 0 && current.xPoint < climbPoints.Count - 1 &&
                previous.xPoint > 0 && previous.xPoint < climbPoints.Count - 1 &&
                (current.top != previous.top))
            {
                turning = false;
                switchingFloors = true;
                animator.Play("climb-over");
            }
        }

        if (turning)
        {
            // The new facing is applied only at frame 5 of the turn animation, so the mouse does
            // not move until then.
            if(animator.CurrentFrame == 5)
            {
                turning = false;
                scaleX = targetScale;
                animator.Play("idle");
            }
        }
        else if(switchingFloors)
        {
            // +1 when climbing to the top side and -1 when climbing to the bottom. Frames 3 to 9
            // lift y from previous by fixed amounts, for example previous.y + 0.34375 at frame 5
            // when going up.
            int toppedEdited = current.top ? 1 : -1;

            // Restarts the climb if the animation stopped or was replaced, since the steps below
            // depend on its frames.
            if (!animator.playing || !animator.CurrentAnimationName.Equals("climb-over"))
            {
                animator.Play("climb-over");
            }

            if(animator.CurrentFrame == 3)
            {
                position = new Vector2(position.x, previous.position.y + (0.15625f * toppedEdited));
            }
            else if (animator.CurrentFrame == 4)
            {
                position = new Vector2(position.x, previous.position.y + (DISTANCE_TO_WALL_BEFORE_ROTATE * toppedEdited));
            }
            else if (animator.CurrentFrame == 5)
            {
                position = new Vector2(position.x, previous.position.y + (0.34375f * toppedEdited));
            }
            else if (animator.CurrentFrame == 6)
            {
                position = new Vector2(position.x, previous.position.y + (0.40625f * toppedEdited));
            }
            else if (animator.CurrentFrame == 7)
            {
                position = new Vector2(position.x, previous.position.y + (0.46875f * toppedEdited));
            }
            else if (animator.CurrentFrame == 8)
            {
                position = new Vector2(position.x, previous.position.y + (0.53125f * toppedEdited));
            }
            else if (animator.CurrentFrame == 9)
            {
                position = new Vector2(position.x, previous.position.y + (0.65625f * toppedEdited));
            }
            else if (animator.CurrentFrame == 16)
            {
                // Frame 16 snaps to the target, flips the sprite vertically for the new side and
                // marks the node reached.
                position = current.position;
                animator.Play("idle");
                scaleY = -scaleY;
                current.finished = true;
            }
        }
        else
        {
            // Facing follows horizontal motion first. On a wall at 90 degrees it follows vertical
            // direction, and at 270 degrees it uses the opposite sign.
            if (Mathf.Abs(position.x - current.position.x) > float.Epsilon)
            {
                scaleX = current.position.x - position.x > 0 ? 1 : -1;
            }
            else if(Mathf.Abs(rotation - ROTATE_SPEED) < float.Epsilon)
            {
                scaleX = current.position.y - position.y > 0 ? 1 : -1;
            }
            else if (Mathf.Abs(rotation - 270) < float.Epsilon)
            {
                scaleX = current.position.y - position.y > 0 ? -1 : 1;
            }

            // Beyond a wall's x, which includes the off-screen start, the sprite is shown only
            // outside the sprite mask.
            if(position.x < -WALL_X || position.x > WALL_X)
            {
                spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
            }
            else
            {
                spriteRenderer.maskInteraction = SpriteMaskInteraction.None;
            }

            if (!animator.CurrentAnimationName.Equals("move"))
            {
                animator.Play("move");
            }
            // MoveTowards never passes the target, so the distance checks below are eventually
            // met.
            position = Vector2.MoveTowards(position, current.position, SPEED * GameTime.delta);

            // The mouse is arriving at a wall from another column. It starts turning toward 90
            // degrees within 0.25 of the target, then snaps to 90 within 0.1. scaleY is 1 on the
            // right wall (positive x) and -1 on the left.
            if (current.wall && (previous.xPoint != current.xPoint))
            {
                float dir = ROTATE_SPEED;
                if (Vector2.Distance(position, current.position) <= DISTANCE_TO_WALL_BEFORE_ROTATE)
                {
                    rotating = true;
                    rotation = Mathf.MoveTowardsAngle(rotation, dir, scaleX * scaleY * ROTATE_SPEED * GameTime.delta);
                }

                if (Vector2.Distance(position, current.position) <= DISTANCE_TO_FINISH_TARGET)
                {
                    rotating = false;
                    rotation = dir;
                    scaleY = current.position.x > 0 ? 1 : -1;
                }
            }

            // The mouse is moving vertically along a wall in the same column toward another floor.
            // It rotates back to 0 near the target, and the final scaleY matches the floor side it
            // lands on.
            if (previous.wall && current.xPoint == previous.xPoint)
            {
                if (Vector2.Distance(position, current.position) <= DISTANCE_TO_WALL_BEFORE_ROTATE)
                {
                    rotating = true;
                    rotation = Mathf.MoveTowardsAngle(rotation, 0, scaleX * scaleY * ROTATE_SPEED * GameTime.delta);
                }

                if (Vector2.Distance(position, current.position) <= DISTANCE_TO_FINISH_TARGET)
                {
                    rotating = false;
                    rotation = 0;
                    scaleY = current.top ? 1 : -1;
                }
            }

            // Arrival snaps position exactly onto the node and marks it finished, so the next Move
            // call advances the path.
            if (Vector2.Distance(position, current.position) <= DISTANCE_TO_FINISH_TARGET)
            {
                position = current.position;
                current.finished = true;
                rotating = false;
            }
        }
    }

    public Node GetClimbPointNode(Node previous)
    {
        Node climbPoint = new Node();

        // Removes the current side's offset and adds the other side's. From the top this gives y -
        // 0 - 0.25 = y - 0.25, and from the bottom y + 0.25 + 0 = y + 0.25.
        float y = previous.position.y - (previous.top ? TOP_OFFSET : BOTTOM_OFFSET) + (previous.top ? BOTTOM_OFFSET : TOP_OFFSET);
        float x = previous.position.x;
        climbPoint.position = new Vector2(x, y);
        climbPoint.wall = false;
        climbPoint.xPoint = previous.xPoint;
        climbPoint.floor = previous.floor;
        climbPoint.top = !previous.top;
        climbPoint.changeFloor = false;

        return climbPoint;
    }

    public Node GetStartingPoint()
    {
        // With floor 3 the side is a coin flip.
        int floor = 3;
        Node spawnPoint = new Node()
        {
            floor = floor,
            top = floor == 4 ? false : (floor == 0 ? true : UnityEngine.Random.value > 0.5f),
            wall = false,
            xPoint = UnityEngine.Random.value > 0.5f ? 0 : climbPoints.Count - 1,
            changeFloor = false
        };

        float y = m_gameController.currentRoom.getFloorYPos(spawnPoint.floor) + (spawnPoint.top ? TOP_OFFSET : BOTTOM_OFFSET);
        // xPoint 0 (the right wall index) starts at x = 3, and the last index starts at x = -3.
        // Both are just beyond the walls at 2.3125, on the same side as that wall.
        float x = OUTSIDE_AREA * (spawnPoint.xPoint > 0 ? -1 : 1);
        spawnPoint.position = new Vector2(x, y);

        return spawnPoint;
    }

    public override void OnDidDamage(HitBox p_hitBox)
    {
        // Random.value is at most 0.25 about a quarter of the time, so about one hit in four drops
        // a pickup.
        if (UnityEngine.Random.value > 0.25f)
        {
            return;
        }

        Vector2 force = Vector2.up;
        float rand = 0.5f;
                
        // Upright on a floor, the pickup is thrown up with force 4 on the top side, or 0 on the
        // bottom, with x jitter of up to 0.5. On a wall it is pushed toward x = 0; for example, at
        // x = 2.3 the sign is -1, giving force.x = -3.
        if(Mathf.Abs(rotation) < float.Epsilon)
        {            
            force.y = scaleY > 0 ? 4 : 0;
            force.x = UnityEngine.Random.Range(-rand, rand);
        }
        else
        {
            force = Vector2.right * Mathf.Sign((Vector2.zero - position).x) * 3f;
            force.y = UnityEngine.Random.Range(-rand, rand);
        }

        PickupEntity pickup = m_gameController.currentRoom.Spawn<PickupEntity>(global::EntityType.PICKUP, "EctoplasmPhysicsBody", true, true);
        // The pickup's x is clamped to between -2 and 2, inside the walls.
        pickup.position = new Vector2(Mathf.Clamp(p_hitBox.transform.position.x, -2f, 2f), p_hitBox.transform.position.y);
        pickup.setPickupData(new GameDataEditor.GDEPickupData(GameDataEditor.GDEItemKeys.Pickup_ectoplasm));
        pickup.jump(force, false);
    }

    public override void spawn()
    {
        CalculateStartingPoint();
        canMove = true;
    }

    public override void despawn()
    {
        canMove = false;
    }
}
