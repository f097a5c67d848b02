using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement
{
    /// <summary>
    /// Square tiles of Step laid over a surface: XSize rows of ZSize tiles along the X and Z axes,
    /// stored at x * ZSize + z; the Y axis is the direction the surface was cast along. A tile is
    /// valid when it lies flat on the surface and busy when something stands on it.
    /// </summary>
    public class TileGrid
    {
        /// <summary>
        /// Tiles per side of the blocks the busy check tests at once.
        /// </summary>
        private const int ClusterSize = 4;

        public struct Tile
        {
            public Vector3 Center;
            public bool Valid;
            public bool Busy;

            public Tile(Vector3 center, bool valid, bool free)
            {
                Center = center;
                Valid = valid;
                Busy = !free;
            }
        }

        /// <summary>
        /// A block of tiles: Cluster is (first x, first z, tiles along x, tiles along z), Center the
        /// middle of its tiles on the surface.
        /// </summary>
        public class CastCluster
        {
            public Vector4 Cluster;
            public Vector3 Center;
        }

        [Serializable]
        public class TileGridSerializableNode
        {
            [Serializable]
            public class TileSerializableNode
            {
                public Vector3 Center;
                public bool Valid;

                public TileSerializableNode(Vector3 center, bool valid)
                {
                    Center = center;
                    Valid = valid;
                }
            }

            public List<TileSerializableNode> TileNodes;
            public float Step;
            public Vector3 XAxis;
            public Vector3 YAxis;
            public Vector3 ZAxis;
            public Bounds Bounds;
        }

        private readonly Vector3 _xAxis;
        private readonly Vector3 _yAxis;
        private readonly Vector3 _zAxis;

        public float Step { get; private set; }
        public Bounds Bounds { get; private set; }
        public int XSize { get; private set; }
        public int ZSize { get; private set; }
        public List<Tile> Tiles { get; private set; }
        public List<CastCluster> CastClusters { get; private set; }

        /// <summary>
        /// The tiles come row by row as the baker casts them: ZSize is the whole steps that fit
        /// along the Z axis of the bounds.
        /// </summary>
        public TileGrid(Bounds bounds, Vector3 xAxis, Vector3 yAxis, Vector3 zAxis, float step, List<Tile> tiles)
        {
            Bounds = bounds;
            _xAxis = xAxis;
            _yAxis = yAxis;
            _zAxis = zAxis;
            Step = step;
            Tiles = tiles;
            ZSize = tiles.Count > 0 ? Mathf.FloorToInt(Vector3.Scale(zAxis, bounds.size).magnitude / step) : 0;
            XSize = ZSize > 0 ? tiles.Count / ZSize : 0;
            CastClusters = new List<CastCluster>();
            for (int x = 0; x < XSize; x += ClusterSize)
            {
                for (int z = 0; z < ZSize; z += ClusterSize)
                {
                    CastClusters.Add(CreateCluster(x, z, Mathf.Min(ClusterSize, XSize - x), Mathf.Min(ClusterSize, ZSize - z)));
                }
            }
        }

        public Vector3 GetXAxis()
        {
            return _xAxis;
        }

        public Vector3 GetYAxis()
        {
            return _yAxis;
        }

        public Vector3 GetZAxis()
        {
            return _zAxis;
        }

        public Tile GetTile(int x, int z)
        {
            return Tiles[x * ZSize + z];
        }

        public float GetSurfaceArea()
        {
            int validCount = 0;
            foreach (Tile tile in Tiles)
            {
                if (tile.Valid) validCount++;
            }

            return validCount * Step * Step;
        }

        /// <summary>
        /// Every place where width by height tiles are all valid and free, as (first x, first z,
        /// width, height).
        /// </summary>
        public List<Vector4> FindArea(int width, int height)
        {
            // freeCount[x, z] counts the usable tiles before x and z, so a rectangle's count is
            // four lookups.
            int[,] freeCount = new int[XSize + 1, ZSize + 1];
            for (int x = 0; x < XSize; x++)
            {
                for (int z = 0; z < ZSize; z++)
                {
                    Tile tile = GetTile(x, z);
                    int usable = tile.Valid && !tile.Busy ? 1 : 0;
                    freeCount[x + 1, z + 1] = usable + freeCount[x, z + 1] + freeCount[x + 1, z] - freeCount[x, z];
                }
            }

            List<Vector4> result = new List<Vector4>();
            for (int x = 0; x + width <= XSize; x++)
            {
                for (int z = 0; z + height <= ZSize; z++)
                {
                    int count = freeCount[x + width, z + height] - freeCount[x, z + height] - freeCount[x + width, z] + freeCount[x, z];
                    if (count == width * height)
                    {
                        result.Add(new Vector4(x, z, width, height));
                    }
                }
            }

            return result;
        }

        private CastCluster CreateCluster(int x0, int z0, int width, int depth)
        {
            Vector3 validSum = Vector3.zero, allSum = Vector3.zero;
            int validCount = 0;
            for (int x = x0; x < x0 + width; x++)
            {
                for (int z = z0; z < z0 + depth; z++)
                {
                    Tile tile = GetTile(x, z);
                    allSum += tile.Center;
                    if (!tile.Valid) continue;
                    validSum += tile.Center;
                    validCount++;
                }
            }

            return new CastCluster
            {
                Cluster = new Vector4(x0, z0, width, depth),
                Center = validCount > 0 ? validSum / validCount : allSum / (width * depth)
            };
        }
    }
}
