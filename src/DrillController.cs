/*
 * Drills the tile under the drill head and hits nearby enemies, both on intervals that shrink with
 * drillLevel. DrillTile steps the tile id through Game.instance.levelGenerator, spawns a resource
 * through the resource spawner when a tile is cleared, and refreshes the maps after every step.
 * PlayerMovement calls UpdateDrillFacing to place, rotate and flip the drill object.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public class DrillController : MonoBehaviour
{
    public GameObject drill;
    public Vector3[] drillPositions;
    public Transform attackPoint;
    private uint currentTile;
    private float drillTimer;
    private float attackTimer;
    private ParticleSystem particleSystem;
    /// <summary>
    /// Both intervals shrink by level squared times 0.01 s: level 1 gives 0.49 s per drill step and
    /// 0.74 s per hit, level 3 gives 0.41 s and 0.66 s.
    /// </summary>
    public int drillLevel = 1;

    [Header("Sounds")]
    private AudioSource audioSource;
    public AudioClip dropResourceSFX;
    public AudioClip drillWallSFX;
    public AudioClip drillEnemySFX;

    private void Start()
    {
        particleSystem = GetComponentInChildren<ParticleSystem>();
        particleSystem.enableEmission = false;
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        DrillTile();
        LayerMask mask = LayerMask.GetMask("Enemy");
        // Only one collider within radius 24 on the Enemy layer is returned, so one enemy is hit
        // per interval, and it must carry a Killable.
        Collider2D hitEnemyCollider = Physics2D.OverlapCircle(attackPoint.position, 24, mask);
        if (hitEnemyCollider != null)
        {
            // The timer is kept, not reset, while no enemy is in reach.
            attackTimer += Time.deltaTime;
            if (attackTimer >= (0.75f - (drillLevel*drillLevel)*0.01f))
            {
                audioSource.PlayOneShot(drillEnemySFX);
                attackTimer = 0.0f;
                hitEnemyCollider.gameObject.GetComponent<Killable>().TakeDamage(1);
            }
        }
    }

    private bool IsDrillable(int tileId)
    {
        return tileId >= 7;
    }

    private void DrillTile()
    {
        Vector2 drillHeadPosition = new Vector2(drill.transform.position.x,
            drill.transform.position.y);
        uint tileData = Game.instance.levelGenerator.tileMap.GetTileData(drillHeadPosition);
        // A changed reading, including one just rewritten by a drill step, is only recorded, so
        // each step needs the same tile data on two consecutive frames.
        if (currentTile != tileData)
        {
            currentTile = tileData;
        }
        else
        {
            var currentTileData = new TileData(currentTile);
            int tileId = currentTileData.tileId;
            if (IsDrillable(tileId))
            {
                GetComponentInChildren<Animator>().speed = 4.0f;
                particleSystem.enableEmission = true;
                drillTimer += Time.deltaTime;
                // A front wall goes 7, 8, ... 13, then 0, as 13 has remainder 6 modulo 7; back
                // walls run 35 to 41 the same way.
                if (drillTimer >= (0.5 - (drillLevel*drillLevel)*0.01f))
                {
                    // Currently only resources follow a specific pattern:
                    // ResourceEmpty => ResourceType => ResourceEmpty
                    // And they represent 7 steps of drilling
                    int subsequentIdShouldBe =
                        tileId % 7 == 6 ?
                            0 : tileId + 1;
                    Game.instance.levelGenerator.tileMap.SetTile(drillHeadPosition,
                        subsequentIdShouldBe, 0, eTileFlags.None);
                    // id == 0 means it becomes just a tunnel, so the ground under it has to be regenerated
                    // and the resource is supposed to drop
                    if (subsequentIdShouldBe == 0)
                    {
                        audioSource.PlayOneShot(dropResourceSFX);
                        // Example: a front resource runs 14 to 20; the step from 20 gives 0, and
                        // id 20 is what the spawner receives.
                        Game.instance.resourceSpawner.SpawnResourceBasedOnTileId(drillHeadPosition, tileId);
                        // Marks the cell as floor in the dungeon data and reworks neighbouring
                        // walls and shadows before the refresh below.
                        Game.instance.levelGenerator.EmptyAndReevaluateTile(drillHeadPosition);
                    }
                    else
                    {
                        audioSource.PlayOneShot(drillWallSFX);
                    }
                    Game.instance.levelGenerator.ReflectLevelChanges();
                    drillTimer = 0.0f;
                    
                }
            } else
            {
                GetComponentInChildren<Animator>().speed = 1.0f;
                particleSystem.enableEmission = false;
            }
        }
    }

    private void SetDirection(float x)
    {
        Vector3 scale = drill.transform.localScale;
        // Keeps the scale magnitude and takes the sign from x.
        scale.x = Mathf.Abs(scale.x) * x;
        drill.transform.localScale = scale;
    }

    string currentDir = "";
    public void UpdateDrillFacing(string dir)
    {

        // Returns early on the same direction, so the per-frame calls only act on a change.
        if (currentDir.CompareTo(dir) == 0)
            return;
        currentDir = dir;
        // Reset on each change so only North keeps the lower order 4.
        drill.GetComponent<SpriteRenderer>().sortingOrder = 6;

        switch (dir)
        {
            // Unknown strings act as South; drillPositions needs four entries, indexed East 0,
            // North 1, West 2, South 3.
            default:
            case "South":
                drill.transform.localPosition = drillPositions[3];
                drill.transform.rotation = Quaternion.Euler(0, 0, 90.0f);
                SetDirection(-1.0f);
                break;
            case "East":
                drill.transform.localPosition = drillPositions[0];
                drill.transform.rotation = Quaternion.Euler(0, 0, 0.0f);
                SetDirection(1.0f);
                break;
            case "North":
                drill.transform.localPosition = drillPositions[1];
                drill.transform.rotation = Quaternion.Euler(0, 0, 90.0f);
                SetDirection(1.0f);
                drill.GetComponent<SpriteRenderer>().sortingOrder = 4;
                break;
            case "West":
                drill.transform.localPosition = drillPositions[2];
                drill.transform.rotation = Quaternion.Euler(0, 0, 0.0f);
                SetDirection(-1.0f);
                break;
        }
    }
}
