/*
 * Builds a level from a randomly seeded dungeon layout, turning each dungeon char into tiles on
 * the main, shadow and decoration maps, then spawning the player, bots, enemies and five ship
 * parts on 32-unit cells. Chars '1', '3', 'p' and 'a' to 'e' are walkable, '2' and '0' are walls
 * and 'r' is a resource. Main-map ids come in runs of seven that DrillController steps through: 0
 * to 6 floors, 7 front walls, 14, 21 and 28 front resources, and back-facing versions 28 higher.
 */
using CreativeSpore.SuperTilemapEditor;
using OMM.RDG;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    private RandomDungeonGenerator _randomDungeonGenerator;
    private RandomDungeon _randomDungeon;
    public LevelGenerationData levelGenerationData;
    public STETilemap tileMap;
    public STETilemap decorationMap;
    public STETilemap shadowMap;
    public GameObject playerPrefab;
    public List<GameObject> botPrefabs;
    public List<GameObject> enemyPrefabs;
    public List<GameObject> shipParts;

    private void Start()
    {
        bool generationSuccess = false;
        // Each attempt rolls a new seed, so a failed GenerateLevel retries with a different
        // layout.
        while (!generationSuccess)
        {
            RandomlyGenerateDungeon();
            generationSuccess = GenerateLevel();
        }
    }

    private bool Walkable(char dungeonTileId)
    {
        switch (dungeonTileId)
        {
            case '1':
            case '3':
            case 'p':
            case 'a':
            case 'b':
            case 'c':
            case 'd':
            case 'e':
                return true;
            default:
                return false;
        }
    }

    private bool NonWalkable(char dungeonTileId)
    {
        return !Walkable(dungeonTileId);
    }

    private bool Wall(char dungeonTileId)
    {
        return dungeonTileId == '2' || dungeonTileId == '0';
    }

    private void RandomlyGenerateDungeon()
    {
        _randomDungeonGenerator = new RandomDungeonGenerator();
        RoomSet roomSet = new RoomSet();
        // The seed, from 0 to 19999, is written into the shared generator data before the dungeon
        // is generated.
        levelGenerationData.generatorData.randomSeed = UnityEngine.Random.Range(0, 20000);
        roomSet.LoadFromTextAsset(levelGenerationData.roomSet);
        _randomDungeon = _randomDungeonGenerator.GenerateDungeon(roomSet, levelGenerationData.generatorData);
    }

    private bool GenerateLevel()
    {
        GenerateTilemapFromDungeon(_randomDungeon);
        if (!PlacePlayerAtBeginning(_randomDungeon))
            return false;
        PlaceBots(_randomDungeon);
        PlaceEnemies(_randomDungeon);
        PlaceShipParts(_randomDungeon);
        return true;
    }

    private void GenerateTilemapFromDungeon(RandomDungeon dungeon)
    {
        tileMap.ClearMap(false);
        for (int x = 0; x < dungeon.width; x++)
        {
            for (int y = 0; y < dungeon.height; y++)
            {
                if (Walkable(dungeon.TileType(x, y)))
                {
                    // About one walkable cell in ten gets a decorated floor id from 1 to 6; the
                    // rest get plain floor 0.
                    bool placeFloorDecoration = UnityEngine.Random.Range(0, 100) < 10;
                    int floorDecorationIndex = 0;
                    if (placeFloorDecoration)
                        floorDecorationIndex = UnityEngine.Random.Range(1, 7);
                    tileMap.SetTile(x, y,
                        floorDecorationIndex, 0, eTileFlags.None);
                    // Walkable cells with a wall or resource directly above at y + 1, or on the
                    // top row, get shadow tile 0.
                    if (TileBehindWall(x, y, dungeon))
                        shadowMap.SetTile(x, y,
                            0, 0, eTileFlags.None);
                }
                if (Wall(dungeon.TileType(x, y)))
                {
                    // A wall whose cell below at y - 1 is walkable, or which sits on the bottom
                    // row, uses the front-facing id 7 and sometimes a decoration; other walls use
                    // the back-facing id 35 with decoration tile 1.
                    if (TileInFrontEmpty(x, y, dungeon))
                    {
                        tileMap.SetTile(x, y,
                            7, 0, eTileFlags.None);
                        if (UnityEngine.Random.Range(0, 100) < 10)
                            decorationMap.SetTile(x, y,
                                1, UnityEngine.Random.Range(2, 4), eTileFlags.None);
                    }
                    else
                    {
                        tileMap.SetTile(x, y,
                            35, 0, eTileFlags.None);
                        decorationMap.SetTile(x, y,
                            1, 1, eTileFlags.None);
                    }
                }
                if (dungeon.TileType(x, y) == 'r')
                {
                    // Places a random resource tile
                    if (TileInFrontEmpty(x, y, dungeon))
                        PlaceRandomResource(x, y, true);
                    else
                        PlaceRandomResource(x, y, false);
                }
            }
        }
        tileMap.Refresh(true, true, false, false);
        shadowMap.Refresh(true, true, false, false);
        decorationMap.Refresh(true, true, false, false);
    }

    private void PlaceRandomResource(int x, int y, bool frontFacing)
    {
        // Roll 0 to 99: under 10 gives the run starting at 28, 10 to 34 the run at 21, and the
        // remaining 65 percent the run at 14.
        int chance = UnityEngine.Random.Range(0, 100);
        int offset = 0;
        if (chance < 10)
            offset = 21 + 7;
        else if (chance < 35)
            offset = 14 + 7;
        else
            offset = 7 + 7;
        // Back-facing variants sit 28 ids higher, so a back resource starts at 42, 49 or 56;
        // EmptyAndReevaluateTile subtracts 28 again once the cell below is opened.
        int toBackModifier = 7 * 4;
        if (frontFacing)
            tileMap.SetTile(x, y,
                offset, 0, eTileFlags.None);
        else
            tileMap.SetTile(x, y,
                offset + toBackModifier, 0, eTileFlags.None);
    }

    public void ReflectLevelChanges()
    {
        Game.instance.levelGenerator.tileMap.Refresh(true, true, false, false);
        Game.instance.levelGenerator.shadowMap.Refresh(true, true, false, false);
        Game.instance.levelGenerator.decorationMap.Refresh(true, true, false, false);
    }

    public void EmptyAndReevaluateTile(Vector2 localPos)
    {
        // World position is turned into grid coordinates with the map's cell size, matching the
        // cells written in GenerateTilemapFromDungeon.
        int x = BrushUtil.GetGridX(localPos, Game.instance.levelGenerator.tileMap.CellSize);
        int y = BrushUtil.GetGridY(localPos, Game.instance.levelGenerator.tileMap.CellSize);
        // Pairs of x, y offsets: the cell itself plus its four orthogonal neighbours.
        int[] neighbours = {
            0, 0,
            -1, 0,
             1, 0,
             0,-1,
             0, 1
        };
        // Updating the dungeon char first makes the neighbour checks below treat the drilled cell
        // as walkable.
        _randomDungeon.ChangeTileType(x, y, '1');
        decorationMap.SetTile(x, y,
                              -1, 0, eTileFlags.None);
        for (int i = 0; i < neighbours.Length; i += 2)
        {
            int actualX = x + neighbours[i];
            int actualY = y + neighbours[i + 1];
            if (actualX < 0 || actualY < 0 || actualX >= _randomDungeon.width || actualY >= _randomDungeon.height)
                continue;
            TileData td = new TileData(tileMap.GetTileData(actualX, actualY));
            // Example: with the cell below now open, a back resource at 42 becomes 14, and a
            // partly drilled back wall at 37 becomes 9, keeping its progress.
            if (td.tileId >= 35 && TileInFrontEmpty(actualX, actualY, _randomDungeon))
                tileMap.SetTile(actualX, actualY,
                                td.tileId - 28, 0, eTileFlags.None);
            // Each visited cell's shadow is cleared and restored only if the cell is walkable and
            // still has a wall or resource above it, so the cell below the drilled one loses its
            // shadow and the drilled cell may gain one.
            shadowMap.SetTile(actualX, actualY,
                              -1, 0, eTileFlags.None);
            if (Walkable(_randomDungeon.TileType(actualX, actualY)) && TileBehindWall(actualX, actualY, _randomDungeon))
                shadowMap.SetTile(actualX, actualY,
                                  0, 0, eTileFlags.None);
        }
    }

    /// <summary>
    /// Looks at the cell at y - 1; the bottom row counts as having open space in front.
    /// </summary>
    private bool TileInFrontEmpty(int x, int y, RandomDungeon dungeon)
    {
        if (y-1 < 0)
            return true;
        return Walkable(dungeon.TileType(x, y-1));
    }

    private bool TileBehindWall(int x, int y, RandomDungeon dungeon)
    {
        if (y + 1 >= dungeon.height)
            return true;
        return Wall(dungeon.TileType(x, y + 1)) || dungeon.TileType(x, y + 1) == 'r';
    }

    private bool PlacePlayerAtBeginning(RandomDungeon dungeon)
    {
        Vector2Int beginningPosition = dungeon.PositionForSpecificTile('p');
        var obj = Instantiate(playerPrefab);
        // Tile coordinates are scaled by 32 and offset by (16, 10) within the cell; the new player
        // then becomes the target of every FollowCamera.
        obj.transform.position = new Vector3(beginningPosition.x, beginningPosition.y) * 32f + new Vector3(16f, 10f);

        foreach (FollowCamera fc in FindObjectsOfType<FollowCamera>())
            fc.followTarget = obj;

        return true;
    }

    private List<Vector2Int> EmptyTilesAroundPosition(Vector2Int pos, RandomDungeon dungeon)
    {
        List<Vector2Int> walkableTiles = new List<Vector2Int>();

        for (int i = -1; i <= 1; ++i)
        {
            for (int j = -1; j <= 1; ++j)
            {
                // Skips the centre and the diagonals, leaving the four orthogonal neighbours, of
                // which only those with char '1' are kept.
                if (Mathf.Abs(i) == Mathf.Abs(j))
                    continue;
                Vector2Int actualPosition = pos + new Vector2Int(i, j);
                if (actualPosition.x < 0 || actualPosition.y < 0 || actualPosition.x >= dungeon.width || actualPosition.y >= dungeon.height)
                    continue;
                if (dungeon.TileType(actualPosition) == '1')
                    walkableTiles.Add(actualPosition);
            }
        }

        return walkableTiles;
    }

    private void PlaceBots(RandomDungeon dungeon)
    {
        List<Vector2Int> walkableTiles = dungeon.WalkableTilePositions();

        // A thousand random swaps shuffle the list, so the first entries are a random pick of
        // distinct walkable cells, and at most 50 bots are placed.
        for (int k = 0; k < 1000; ++k)
        {
            int ind1 = UnityEngine.Random.Range(0, walkableTiles.Count);
            int ind2 = UnityEngine.Random.Range(0, walkableTiles.Count);
            Vector2Int tmp = walkableTiles[ind1];
            walkableTiles[ind1] = walkableTiles[ind2];
            walkableTiles[ind2] = tmp;
        }

        int botSpawnCountMax = Mathf.Min(walkableTiles.Count, 50);
        for (int i = 0; i < botSpawnCountMax; i++)
        {
            int chosenBot = ChooseRandomBot();
            GameObject go = Instantiate(botPrefabs[chosenBot]);
            go.transform.position = new Vector3(walkableTiles[i].x, walkableTiles[i].y, 0) * 32f + new Vector3(16f, 16f, 0f);
        }
    }

    private int ChooseRandomBot()
    {
        int weightCount = botPrefabs.Count;
        var weights = new List<int>();
        for (int i = 0; i < weightCount; ++i)
        {
            // Weights are 50 times (count - i) squared, favouring earlier prefabs; with three
            // prefabs they are 450, 200, 50, summed to 450, 650, 700, so a roll under 450 picks 0,
            // under 650 picks 1, else 2.
            int val = (weightCount - i);
            float mod = val / 2.0f;
            weights.Add(Mathf.FloorToInt(val * (mod *= 100)));
        }

        for (int i = 1; i < weightCount; ++i)
            weights[i] += weights[i - 1];

        int sum = weights[weights.Count - 1];
        int roll = UnityEngine.Random.Range(0, sum);
        for (int i = 0; i < weightCount; ++i)
        {
            if (roll < weights[i])
                return i;
        }
        return 0;
    }

    private void PlaceEnemies(RandomDungeon dungeon)
    {
        List<Vector2Int> walkableTiles = dungeon.WalkableTilePositions();
        Vector2Int initialTilePosition = dungeon.primaryPathPositions[0];
        // Cells closer than 20 tiles to the first primary path cell stay enemy-free; the rest are
        // sorted nearest first.
        walkableTiles.RemoveAll((Vector2Int i) =>
        {
            return Vector2Int.Distance(i, initialTilePosition) < 20;
        });
        walkableTiles.Sort((Vector2Int i1, Vector2Int i2) =>
        {
            return Vector2Int.Distance(i1, initialTilePosition).CompareTo(Vector2Int.Distance(i2, initialTilePosition));
        });

        int chunkCount = 4;

        // Chunks get 4, 8, 12 and 16 enemies, capped by chunk size, so numbers grow with distance;
        // for example 100 cells give 25 per chunk, and chunk 2 covers indices 50 to 74 with 12
        // enemies, while the last Count % 4 farthest cells get none.
        int tilesPerChunk = walkableTiles.Count / chunkCount;
        for (int x = 0; x < chunkCount; x++)
        {
            int totalEnemiesInSection = (x + 1) * 4;
            int startIndex = x * tilesPerChunk;
            int endIndex = x * tilesPerChunk + tilesPerChunk;
            // Shuffling only inside the chunk keeps enemies in their distance band while spreading
            // them across it.
            for (int k = 0; k < 1000; ++k)
            {
                int ind1 = UnityEngine.Random.Range(startIndex, endIndex);
                int ind2 = UnityEngine.Random.Range(startIndex, endIndex);
                Vector2Int tmp = walkableTiles[ind1];
                walkableTiles[ind1] = walkableTiles[ind2];
                walkableTiles[ind2] = tmp;
            }
            for (int i = 0; i < totalEnemiesInSection; i++)
            {
                int index = startIndex + i;
                if (index >= endIndex)
                    break;
                int chosenEnemy = ChooseRandomEnemy();
                GameObject go = Instantiate(enemyPrefabs[chosenEnemy]);
                go.transform.position = new Vector3(walkableTiles[index].x, walkableTiles[index].y, 0) * 32f + new Vector3(16f, 16f, 0f);
            }
        }

    }

    private int ChooseRandomEnemy()
    {
        // Same weighting as ChooseRandomBot, applied to enemyPrefabs.
        int weightCount = enemyPrefabs.Count;
        var weights = new List<int>();
        for (int i = 0; i < weightCount; ++i)
        {
            int val = (weightCount - i);
            float mod = val / 2.0f;
            weights.Add(Mathf.FloorToInt(val * (mod *= 100)));
        }

        for (int i = 1; i < weightCount; ++i)
            weights[i] += weights[i - 1];

        int sum = weights[weights.Count - 1];
        int roll = UnityEngine.Random.Range(0, sum);
        for (int i = 0; i < weightCount; ++i)
        {
            if (roll < weights[i])
                return i;
        }
        return 0;
    }
    /// <summary>
    /// Needs five prefabs and a dungeon cell for each char 'a' to 'e'; shipParts[i] goes to the ith
    /// char.
    /// </summary>
    private void PlaceShipParts(RandomDungeon dungeon)
    {
        // Slot 0
        Vector2Int point = dungeon.PositionForSpecificTile('a');
        GameObject go = Instantiate(shipParts[0]);
        go.transform.position = new Vector3(point.x, point.y, 0) * 32f + new Vector3(16f, 16f, 0f);

        // Slot 1
        point = dungeon.PositionForSpecificTile('b');
        go = Instantiate(shipParts[1]);
        go.transform.position = new Vector3(point.x, point.y, 0) * 32f + new Vector3(16f, 16f, 0f);

        // Slot 2
        point = dungeon.PositionForSpecificTile('c');
        go = Instantiate(shipParts[2]);
        go.transform.position = new Vector3(point.x, point.y, 0) * 32f + new Vector3(16f, 16f, 0f);

        // Slot 3
        point = dungeon.PositionForSpecificTile('d');
        go = Instantiate(shipParts[3]);
        go.transform.position = new Vector3(point.x, point.y, 0) * 32f + new Vector3(16f, 16f, 0f);

        // Slot 4
        point = dungeon.PositionForSpecificTile('e');
        go = Instantiate(shipParts[4]);
        go.transform.position = new Vector3(point.x, point.y, 0) * 32f + new Vector3(16f, 16f, 0f);
    }
}
