/*
 * Spawns resource pickups scattered up to 5 units in x and y around a point. It uses either a
 * random one of the first three prefabs or a batch chosen from a tile id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceSpawner : MonoBehaviour
{
    public List<GameObject> resourcePrefabs;

    private Vector3 Random2DVector(float min, float max)
    {
        float x = UnityEngine.Random.Range(min, max);
        float y = UnityEngine.Random.Range(min, max);
        return new Vector3(x, y, 0.0f);
    }

    public void SpawnRandomResource(Vector3 position)
    {
        // The integer Range excludes its upper bound, so index is 0, 1 or 2 and the list needs at
        // least three prefabs.
        int index = UnityEngine.Random.Range(0, 3);
        GameObject gameObject = Instantiate(resourcePrefabs[index]);
        gameObject.transform.position = new Vector3(position.x, position.y, 0) + Random2DVector(-5f, 5f);
    }

    public void SpawnResourceBasedOnTileId(Vector2 position, int tileId)
    {
        // Because && binds tighter than ||, ids below 14 and ids 35 to 41 spawn nothing.
        if (tileId < 14 || tileId >= 35 && tileId <= 41)
        {
            return;
        }

        var tileType = 0;
        // Two bands of seven ids map to each prefab; for example, tile 50 falls in 49 to 55 and
        // gives prefab 1.
        if (tileId >= 14 && tileId <= 20 || tileId >= 42 && tileId <= 48)
        {
            tileType = 0;
        }
        else if (tileId >= 21 && tileId <= 27 || tileId >= 49 && tileId <= 55)
        {
            tileType = 1;
        }
        else if (tileId >= 28 && tileId <= 34 || tileId >= 56 && tileId <= 62)
        {
            tileType = 2;
        }

        // Gives 3, 4 or 5 pickups.
        var amountToSpawn = UnityEngine.Random.Range(3, 6);
        for (int i = 0; i < amountToSpawn; i++)
        {
            var gameObject = Instantiate(resourcePrefabs[tileType]);
            gameObject.transform.position = new Vector3(position.x, position.y, 0) + Random2DVector(-5f, 5f);
        }
    }
}
