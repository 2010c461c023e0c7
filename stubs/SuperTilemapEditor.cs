// A small working replacement for the tilemap package CreativeSpore.SuperTilemapEditor, written
// from the game's calls: a grid of tile data with no rendering. A cell holds the tile id it was
// given; an empty cell reads as id -1, which is never drillable.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public enum eTileFlags
    {
        None = 0,
    }

    public struct TileData
    {
        public int tileId;

        public TileData(uint tileData)
        {
            tileId = (int)tileData;
        }
    }

    public static class BrushUtil
    {
        public static int GetGridX(Vector2 localPos, Vector2 cellSize)
        {
            return Mathf.FloorToInt(localPos.x / cellSize.x);
        }

        public static int GetGridY(Vector2 localPos, Vector2 cellSize)
        {
            return Mathf.FloorToInt(localPos.y / cellSize.y);
        }
    }

    public class STETilemap : Component
    {
        private const uint Empty = uint.MaxValue;
        private readonly Dictionary<(int, int), uint> _cells = new Dictionary<(int, int), uint>();

        public Vector2 CellSize = new Vector2(1, 1);

        /// <summary>
        /// Tile id -1 empties the cell.
        /// </summary>
        public void SetTile(int gridX, int gridY, int tileId, int brushId, eTileFlags flags)
        {
            if (tileId < 0)
            {
                _cells.Remove((gridX, gridY));
            }
            else
            {
                _cells[(gridX, gridY)] = (uint)tileId;
            }
        }

        public void SetTile(Vector2 localPos, int tileId, int brushId, eTileFlags flags)
        {
            SetTile(BrushUtil.GetGridX(localPos, CellSize), BrushUtil.GetGridY(localPos, CellSize), tileId, brushId, flags);
        }

        public uint GetTileData(int gridX, int gridY)
        {
            return _cells.TryGetValue((gridX, gridY), out var data) ? data : Empty;
        }

        public uint GetTileData(Vector2 localPos)
        {
            return GetTileData(BrushUtil.GetGridX(localPos, CellSize), BrushUtil.GetGridY(localPos, CellSize));
        }

        public void ClearMap(bool clearChunks)
        {
            _cells.Clear();
        }

        /// <summary>
        /// There is no renderer to rebuild.
        /// </summary>
        public void Refresh(bool refreshMesh, bool refreshMeshCollider, bool invalidateChunks, bool invalidateBrushes)
        {
        }
    }
}
