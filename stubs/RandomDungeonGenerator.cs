// A small working replacement for the dungeon generator library OMM.RDG, written from the game's
// calls. Rooms come from a text of tile characters, one block of rows a room, blank lines between
// rooms. The start room (the one holding 'p') goes in the middle of a grid of slots, the others in
// seeded random slots at random offsets; each new room is joined to an earlier one by a floor
// corridor, so every room can be reached from the start, and the rest is rock '0'.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OMM.RDG
{
    [Serializable]
    public class RandomDungeonGenerationData
    {
        public int randomSeed;
    }

    public class RoomSet
    {
        internal readonly List<string[]> rooms = new List<string[]>();

        public void LoadFromTextAsset(TextAsset textAsset)
        {
            rooms.Clear();
            foreach (var block in textAsset.text.Replace("\r", "").Split("\n\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                rooms.Add(block.Split('\n'));
            }
        }
    }

    public class RandomDungeon
    {
        private readonly char[,] _tiles;

        internal RandomDungeon(int width, int height)
        {
            _tiles = new char[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    _tiles[x, y] = '0';
                }
            }
        }

        public int width { get { return _tiles.GetLength(0); } }
        public int height { get { return _tiles.GetLength(1); } }

        /// <summary>
        /// The shortest floor path from the start to the farthest reachable cell; [0] is the start.
        /// </summary>
        public List<Vector2Int> primaryPathPositions = new List<Vector2Int>();

        public char TileType(int x, int y)
        {
            return _tiles[x, y];
        }

        public char TileType(Vector2Int position)
        {
            return _tiles[position.x, position.y];
        }

        public void ChangeTileType(int x, int y, char tileType)
        {
            _tiles[x, y] = tileType;
        }

        public Vector2Int PositionForSpecificTile(char tileType)
        {
            return All().First(p => TileType(p) == tileType);
        }

        /// <summary>
        /// The floor cells, '1' and '3'.
        /// </summary>
        public List<Vector2Int> WalkableTilePositions()
        {
            return All().Where(p => TileType(p) == '1' || TileType(p) == '3').ToList();
        }

        private IEnumerable<Vector2Int> All()
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    yield return new Vector2Int(x, y);
                }
            }
        }

        internal static bool Open(char tileType)
        {
            return tileType != '0' && tileType != '2' && tileType != 'r';
        }

        internal List<Vector2Int> PathFrom(Vector2Int start)
        {
            var cameFrom = new Dictionary<Vector2Int, Vector2Int> { [start] = start };
            var queue = new Queue<Vector2Int>();
            queue.Enqueue(start);
            var last = start;
            while (queue.Count > 0)
            {
                last = queue.Dequeue();
                foreach (var step in new[] { new Vector2Int(1, 0), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) })
                {
                    var next = last + step;
                    if (next.x >= 0 && next.y >= 0 && next.x < width && next.y < height && Open(TileType(next)) && !cameFrom.ContainsKey(next))
                    {
                        cameFrom[next] = last;
                        queue.Enqueue(next);
                    }
                }
            }
            var path = new List<Vector2Int> { last };
            while (!path[0].Equals(start))
            {
                path.Insert(0, cameFrom[path[0]]);
            }
            return path;
        }
    }

    public class RandomDungeonGenerator
    {
        private const int SlotSize = 12;
        private const int Slots = 5;

        public RandomDungeon GenerateDungeon(RoomSet roomSet, RandomDungeonGenerationData data)
        {
            var random = new System.Random(data.randomSeed);
            var dungeon = new RandomDungeon(SlotSize * Slots, SlotSize * Slots);
            var rooms = roomSet.rooms.OrderBy(room => !room.Any(row => row.Contains('p'))).ToList();
            int middle = Slots * Slots / 2;
            var slots = Enumerable.Range(0, Slots * Slots).Where(s => s != middle).OrderBy(s => random.Next()).ToList();
            slots.Insert(0, middle);
            var anchors = new List<Vector2Int>();
            for (int i = 0; i < rooms.Count && i < slots.Count; i++)
            {
                var room = rooms[i];
                int roomWidth = room.Max(row => row.Length);
                int left = slots[i] % Slots * SlotSize + (i == 0 ? 1 : random.Next(SlotSize - roomWidth + 1));
                int bottom = slots[i] / Slots * SlotSize + (i == 0 ? 1 : random.Next(SlotSize - room.Length + 1));
                var open = new List<Vector2Int>();
                for (int row = 0; row < room.Length; row++)
                {
                    for (int column = 0; column < room[row].Length; column++)
                    {
                        var cell = new Vector2Int(left + column, bottom + room.Length - 1 - row);
                        dungeon.ChangeTileType(cell.x, cell.y, room[row][column]);
                        if (RandomDungeon.Open(room[row][column]))
                        {
                            open.Add(cell);
                        }
                    }
                }
                var anchor = open[random.Next(open.Count)];
                if (anchors.Count > 0)
                {
                    Carve(dungeon, anchor, anchors[random.Next(anchors.Count)]);
                }
                anchors.Add(anchor);
            }
            dungeon.primaryPathPositions = dungeon.PathFrom(dungeon.PositionForSpecificTile('p'));
            return dungeon;
        }

        /// <summary>
        /// Floor along the row of from, then along the column of to.
        /// </summary>
        private static void Carve(RandomDungeon dungeon, Vector2Int from, Vector2Int to)
        {
            for (int x = Math.Min(from.x, to.x); x <= Math.Max(from.x, to.x); x++)
            {
                Open(dungeon, x, from.y);
            }
            for (int y = Math.Min(from.y, to.y); y <= Math.Max(from.y, to.y); y++)
            {
                Open(dungeon, to.x, y);
            }
        }

        private static void Open(RandomDungeon dungeon, int x, int y)
        {
            if (!RandomDungeon.Open(dungeon.TileType(x, y)))
            {
                dungeon.ChangeTileType(x, y, '1');
            }
        }
    }
}
