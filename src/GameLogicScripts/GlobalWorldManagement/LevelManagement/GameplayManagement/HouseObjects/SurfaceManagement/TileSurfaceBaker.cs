/*
 * Bakes a grid of flat tiles over a target's colliders, then marks which tiles are occupied.
 * CreateRawTileGrid casts a lattice of parallel rays, one step apart, through the bounds in the
 * chosen direction. It keeps a cell valid only when its four corner rays all hit at one height.
 * BakeTiles then runs UpdateBusyData, which overlap-tests each cast cluster of the grid with a box
 * and falls back to a capsule per tile. The grid survives Unity serialization through
 * OnBeforeSerialize and OnAfterDeserialize, so a baked grid is normally ready before any bake
 * call.
 */
using System;
using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using UnityEngine;
using static GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement.TileGrid;
using static GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement.TileGrid.TileGridSerializableNode;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement
{
    public class TileSurfaceBaker : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// A lattice sample: Index is the ray's hit point when RaycastHit is true, and otherwise
        /// the origin of the ray that missed.
        /// </summary>
        private struct PointInfo
        {
            public readonly Vector3 Index;
            public readonly bool RaycastHit;

            public PointInfo(Vector3 index, bool isRaycastHit)
            {
                Index = index;
                RaycastHit = isRaycastHit;
            }
        }

        /// <summary>
        /// Picks the ray direction; GetXAxis and GetZAxis map each value to two perpendicular axes
        /// that span the tile plane.
        /// </summary>
        private enum RaycastDirection
        {
            Forward,
            Back,
            Left,
            Right,
            Down,
            Up
        }

        [SerializeField] private Bounds _bounds;

        [SerializeField] private Transform _target;

        /// <summary>
        /// Spacing between rays and the edge length of one tile, in world units.
        /// </summary>
        [SerializeField] private float _step;

        /// <summary>
        /// Distance the busy checks are shifted against the ray direction;
        /// BakeTilesWithBottomOffset sets it and BakeTiles clears it after every bake.
        /// </summary>
        [SerializeField] private float _bottomOffset;

        /// <summary>
        /// Extra depth on the side the rays come from: CreateRawTileGrid grows the bounds by it,
        /// and UpdateBusyData starts its check columns that far back.
        /// </summary>
        [SerializeField] private float _offset;

        /// <summary>
        /// When set, colliders are gathered from the whole hierarchy under _target instead of from
        /// _target alone.
        /// </summary>
        [SerializeField] private bool _withChildren;

        [SerializeField] private RaycastDirection _raycastDirection;

        /// <summary>
        /// Unity-serialized copy of the grid; _grid is rebuilt from it on deserialize and written
        /// back into it before serialize.
        /// </summary>
        [SerializeField, HideInInspector] private TileGridSerializableNode _serializableNode;

        private TileGrid _grid;

        /// <summary>
        /// Refreshes busy flags on the existing grid and returns it; the lattice itself is cast
        /// here only when no grid came back from deserialization.
        /// </summary>
        public TileGrid BakeTiles(int raycastLayers = Physics.DefaultRaycastLayers)
        {
            if (_grid == null)
            {
                Debug.LogError("Not prebaked grid found on " + name);
                CreateRawTileGrid();
            }

            UpdateBusyData(raycastLayers);
            // Resets the bottom offset after the bake, so a BakeTilesWithBottomOffset call does
            // not leak into the next bake.
            _bottomOffset = 0;
            return _grid;
        }

        /// <summary>
        /// Sets the top offset and clears the bottom offset before baking; the new offset changes
        /// the lattice only if the lattice still has to be built.
        /// </summary>
        public TileGrid BakeTiles(float offset, int raycastLayers = Physics.DefaultRaycastLayers)
        {
            _bottomOffset = 0;
            _offset = offset;
            return BakeTiles(raycastLayers);
        }

        public TileGrid BakeTilesWithBottomOffset(float bottomOffset, float topOffset, int raycastLayers = Physics.DefaultRaycastLayers)
        {
            _bottomOffset = bottomOffset;
            _offset = topOffset;
            return BakeTiles(raycastLayers);
        }

        public TileGrid GetGrid()
        {
            if (_grid == null)
            {
                Debug.LogError("Not prebaked grid found on " + name);
                CreateRawTileGrid();
            }
            return _grid;
        }

        public Bounds GetBounds()
        {
            return _bounds;
        }

        public float GetStep()
        {
            return _step;
        }

        /// <summary>
        /// Unrecognized values fall back to forward, and the axis getters fall back to matching
        /// axes.
        /// </summary>
        public Vector3 GetRaycastDirection()
        {
            switch (_raycastDirection)
            {
                case RaycastDirection.Forward: return Vector3.forward;
                case RaycastDirection.Back: return Vector3.back;
                case RaycastDirection.Left: return Vector3.left;
                case RaycastDirection.Right: return Vector3.right;
                case RaycastDirection.Down: return Vector3.down;
                case RaycastDirection.Up: return Vector3.up;
                default: return Vector3.forward;
            }
        }

        /// <summary>
        /// X, Z and the ray direction are mutually perpendicular; for Down, X is right and Z is
        /// forward, so the tiles lie in the horizontal plane.
        /// </summary>
        public Vector3 GetXAxis()
        {
            switch (_raycastDirection)
            {
                case RaycastDirection.Forward: return Vector3.right;
                case RaycastDirection.Back: return Vector3.left;
                case RaycastDirection.Left: return Vector3.forward;
                case RaycastDirection.Right: return Vector3.back;
                case RaycastDirection.Down: return Vector3.right;
                case RaycastDirection.Up: return Vector3.right;
                default: return Vector3.right;
            }
        }

        public Vector3 GetZAxis()
        {
            switch (_raycastDirection)
            {
                case RaycastDirection.Forward: return Vector3.up;
                case RaycastDirection.Back: return Vector3.up;
                case RaycastDirection.Left: return Vector3.up;
                case RaycastDirection.Right: return Vector3.up;
                case RaycastDirection.Down: return Vector3.forward;
                case RaycastDirection.Up: return Vector3.forward;
                default: return Vector3.up;
            }
        }

        /// <summary>
        /// Points against the ray, back toward where the rays start; with Down and _offset 2 this
        /// is (0, 2, 0).
        /// </summary>
        public Vector3 GetRaycastOffset()
        {
            return -GetRaycastDirection() * _offset;
        }

        public Vector3 GetBottomRaycastOffset()
        {
            return -GetRaycastDirection() * _bottomOffset;
        }

        /// <summary>
        /// Builds the grid from scratch with raycasts. Samples are stored x-major (index x * zSize
        /// + z), and each tile is one cell between four neighbouring samples, so the result has
        /// (xSize - 1) * (zSize - 1) tiles, or none when either count is 1.
        /// </summary>
        private void CreateRawTileGrid()
        {
            Bounds actual = _bounds;
            List<PointInfo> pointInfos = new List<PointInfo>();
            List<Tile> tiles = new List<Tile>();
            RaycastHit[] raycastHits = new RaycastHit[1];
            List<Collider> colliders = new List<Collider>();
            Dictionary<Collider, int> colliderToLayer = new Dictionary<Collider, int>();
            Vector3 raycastDirection = GetRaycastDirection();
            Vector3 xAxis = GetXAxis();
            Vector3 zAxis = GetZAxis();

            // Grows the box by _offset only on the side the rays come from: moving the center back
            // by half the offset and the size by the whole offset keeps the far face fixed. With
            // Down and an offset of 1, the top rises by 1 and the bottom stays.
            actual.center -= raycastDirection * (_offset / 2);
            actual.size += GameHelper.AbsVector(raycastDirection * _offset);
            Vector3 start = actual.center;

            // The counts include both edges: with step 0.5 and a 2 by 3 footprint, xSize = floor(2
            // / 0.5) + 1 = 5 and zSize = 7, giving 4 * 6 = 24 tiles.
            int xSize = Mathf.FloorToInt(Vector3.Scale(xAxis, actual.size).magnitude / _step) + 1;
            int zSize = Mathf.FloorToInt(Vector3.Scale(zAxis, actual.size).magnitude / _step) + 1;
            // Ray length is the box depth along the ray direction, so each ray ends at the far
            // face.
            float length = Vector3.Scale(raycastDirection, actual.size).magnitude;

            if (xSize < 1 || zSize < 1) return;
            if (_withChildren)
            {
                colliders.AddRange(_target.GetComponentsInChildren<Collider>());
            }
            else
            {
                colliders.Add(_target.GetComponent<Collider>());
            }

            foreach (var col in colliders)
            {
                if (col == null) continue;
                GameObject gameObject = col.gameObject;
                colliderToLayer[col] = gameObject.layer;
                // Moves the target colliders onto layer 31 so the 1 << 31 mask below hits only
                // them; the original layers are restored after the lattice is cast.
                gameObject.layer = 31;
            }
            // Moves the start to the corner on the side the rays come from, at the low end of both
            // tile axes, so the x and z steps only add positive multiples of the axes.
            start -= Vector3.Scale(raycastDirection, actual.extents);
            start -= Vector3.Scale(xAxis, actual.extents);
            start -= Vector3.Scale(zAxis, actual.extents);
            for (int x = 0; x < xSize; x++)
            {
                for (int z = 0; z < zSize; z++)
                {
                    Vector3 cur = start + xAxis * x * _step + zAxis * z * _step;
                    // Only one hit fits in the buffer; the 1 << 31 mask limits it to the target
                    // colliders moved above.
                    int raycastHitCount = Physics.RaycastNonAlloc(cur, raycastDirection, raycastHits, length, 1 << 31, QueryTriggerInteraction.Ignore);
                    pointInfos.Add(raycastHitCount <= 0
                        ? new PointInfo(cur, false)
                        : new PointInfo(raycastHits[0].point, true));
                }
            }

            if (xSize > 1 && zSize > 1)
            {
                for (int x = 0; x < xSize - 1; x++)
                {
                    for (int z = 0; z < zSize - 1; z++)
                    {
                        // Corners a and b are neighbours along Z, and c and d are the same pair
                        // one X column on.
                        PointInfo a = pointInfos[x * zSize + z];
                        PointInfo b = pointInfos[x * zSize + z + 1];
                        PointInfo c = pointInfos[(x + 1) * zSize + z];
                        PointInfo d = pointInfos[(x + 1) * zSize + z + 1];
                        bool isValid = false;
                        bool isFree = true;
                        // The tile center is half a step along both axes from corner a; when a
                        // missed, a is its ray origin rather than a surface point.
                        Vector3 center = pointInfos[x * zSize + z].Index + xAxis * _step / 2 + zAxis * _step / 2;
                        // Height is the absolute coordinate along the ray axis, since Scale zeroes
                        // the other components; a cell whose corners differ by more than 0.001
                        // straddles a step or slope.
                        float heightA = Vector3.Scale(a.Index, raycastDirection).magnitude;
                        float heightB = Vector3.Scale(b.Index, raycastDirection).magnitude;
                        float heightC = Vector3.Scale(c.Index, raycastDirection).magnitude;
                        float heightD = Vector3.Scale(d.Index, raycastDirection).magnitude;
                        bool differs = Mathf.Abs(heightA - heightB) > 0.001f ||
                                       Mathf.Abs(heightA - heightC) > 0.001f ||
                                       Mathf.Abs(heightA - heightD) > 0.001f;
                        // A cell is valid and marked not free only when all four corners hit the
                        // target at one height; otherwise it stays invalid and free.
                        if (!differs && a.RaycastHit && b.RaycastHit && c.RaycastHit && d.RaycastHit)
                        {
                            isValid = true;
                            isFree = false;
                        }
                        tiles.Add(new Tile(center, isValid, isFree));
                    }
                }
            }

            // Restores each layer saved above before the grid is stored, so the scene ends with
            // the layers it started with.
            foreach (var col in colliders)
            {
                if (col != null && colliderToLayer.ContainsKey(col))
                {
                    col.gameObject.layer = colliderToLayer[col];
                }
            }

            _grid = new TileGrid(_bounds, xAxis, raycastDirection, zAxis, _step, tiles);
        }

        /// <summary>
        /// Sets Busy on valid tiles through overlap queries against raycastLayers. Each cast
        /// cluster is first tested as one box. If the box is clear, every valid tile in the cluster
        /// is freed at once; otherwise its cells are queued and tested one at a time. Invalid tiles
        /// are skipped and keep their flag.
        /// </summary>
        private void UpdateBusyData(int raycastLayers)
        {
            if (_grid == null) return;
            // Half a step, used as the capsule radius, so one capsule covers one tile's width.
            float gap = _step / 2;
            Vector3 raycastDirection = GetRaycastDirection();
            List<Collider> colliders = new List<Collider>();
            Dictionary<Collider, int> colliderToLayer = new Dictionary<Collider, int>();
            if (_withChildren)
            {
                colliders.AddRange(_target.GetComponentsInChildren<Collider>());
            }
            else
            {
                colliders.Add(_target.GetComponent<Collider>());
            }

            foreach (var col in colliders)
            {
                if (col == null) continue;
                GameObject gameObject = col.gameObject;
                colliderToLayer[col] = gameObject.layer;
                // Layer 2 is Unity's Ignore Raycast layer, which Physics.DefaultRaycastLayers
                // leaves out, so with that mask the target does not count as blocking its own
                // tiles.
                gameObject.layer = 2;
            }

            List<int> needRecheck = new List<int>();
            // The corner of the bounds at the maximum of every axis, pulled back against the ray
            // by _offset; below, only its distance from each tile or cluster along the grid's Y
            // axis is used.
            Vector3 start = _bounds.center + _bounds.extents - raycastDirection * _offset;
            foreach (var cluster in _grid.CastClusters)
            {
                // The cluster's x and y hold its first cell indices, and z and w hold its cell
                // counts along X and Z, as the index math below shows.
                Vector4 info = cluster.Cluster;
                // Half-size of the cluster footprint: half of each cell count times the step,
                // along each axis.
                Vector3 clusterSize = (_grid.GetXAxis() * info.z / 2 + _grid.GetZAxis() * info.w / 2) * _grid.Step;

                // A column running from the cluster center against the grid's Y axis, as far as
                // start lies along that axis. The box is centered halfway along it, so it spans
                // the footprint and everything above it up to that plane.
                Vector3 checkSize = Vector3.Scale(-_grid.GetYAxis(), GameHelper.AbsVector(start - cluster.Center));
                if (CheckBox(cluster.Center + checkSize / 2 + GetBottomRaycastOffset(),
                    GameHelper.AbsVector(clusterSize) + GameHelper.AbsVector(checkSize / 2), raycastLayers))
                {
                    for (int x = 0; x < info.z; x++)
                    {
                        for (int z = 0; z < info.w; z++)
                        {
                            int index = ((int)info.x + x) * _grid.ZSize + (int)info.y + z;
                            Tile tilePoint = _grid.Tiles[index];
                            if (!tilePoint.Valid) continue;
                            tilePoint.Busy = false;
                            _grid.Tiles[index] = tilePoint;
                        }
                    }
                }
                else
                {
                    // Something overlaps the cluster box, so each of its cells is queued for a
                    // per-tile capsule test.
                    for (int x = 0; x < info.z; x++)
                    {
                        for (int z = 0; z < info.w; z++)
                        {
                            needRecheck.Add(((int)info.x + x) * _grid.ZSize + (int)info.y + z);
                        }
                    }
                }
            }

            if (needRecheck.Count > 0)
            {
                foreach (var index in needRecheck)
                {
                    Tile tilePoint = _grid.Tiles[index];
                    if (!tilePoint.Valid) continue;
                    Vector3 point = GetBottomRaycastOffset() + tilePoint.Center - raycastDirection * gap;
                    // The end spheres have radius gap, so with the ends set half a step in from
                    // the tile center and from the start plane, the capsule covers the column
                    // between them. Both ends take the bottom offset, so a positive value lifts
                    // the column off the surface against the ray.
                    Vector3 maxBounds = GetBottomRaycastOffset() + tilePoint.Center - Vector3.Scale(raycastDirection, GameHelper.AbsVector(start - tilePoint.Center)) + raycastDirection * gap;
                    // CheckCapsule returns true when nothing overlaps, so Busy means some collider
                    // in raycastLayers sits in the column.
                    tilePoint.Busy = !CheckCapsule(point, maxBounds, gap, raycastLayers);
                    _grid.Tiles[index] = tilePoint;
                }
            }

            foreach (var col in colliders)
            {
                if (col != null && colliderToLayer.ContainsKey(col))
                {
                    col.gameObject.layer = colliderToLayer[col];
                }
            }
        }

        /// <summary>
        /// Inverted: true means the capsule touches nothing in the mask, with triggers ignored.
        /// </summary>
        private bool CheckCapsule(Vector3 above, Vector3 below, float radius, int raycastLayers = Physics.DefaultRaycastLayers)
        {
            return !Physics.CheckCapsule(above, below, radius, raycastLayers, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Same inversion as CheckCapsule, for an axis-aligned box with the given half extents.
        /// </summary>
        private bool CheckBox(Vector3 center, Vector3 extents, int raycastLayers = Physics.DefaultRaycastLayers)
        {
            return !Physics.CheckBox(center, extents, Quaternion.identity, raycastLayers, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Copies the live grid into the serialized node, writing only each tile's center and
        /// Valid. Nothing is written while no grid exists, so any earlier node stays in place.
        /// </summary>
        public void OnBeforeSerialize()
        {
            if (_grid == null) return;
            if (_serializableNode == null)
            {
                _serializableNode = new TileGridSerializableNode();
            }
            
            if (_serializableNode.TileNodes == null)
            {
                _serializableNode.TileNodes = new List<TileSerializableNode>();
            }
            _serializableNode.TileNodes.Clear();
            _serializableNode.Step = _grid.Step;
            _serializableNode.XAxis = _grid.GetXAxis();
            _serializableNode.YAxis = _grid.GetYAxis();
            _serializableNode.ZAxis = _grid.GetZAxis();
            _serializableNode.Bounds = _grid.Bounds;
            foreach (var node in _grid.Tiles)
            {
                _serializableNode.TileNodes.Add(new TileSerializableNode(node.Center, node.Valid));
            }
        }

        public void OnAfterDeserialize()
        {
            // A node that was never baked comes back empty, with no step, and gives no grid.
            if (_serializableNode != null && _serializableNode.Step > 0)
            {
                List<Tile> tiles = new List<Tile>();
                if (_serializableNode.TileNodes != null)
                {
                    foreach (var node in _serializableNode.TileNodes)
                    {
                        // The third argument is rebuilt as !Valid, which matches what
                        // CreateRawTileGrid passes for every tile.
                        tiles.Add(new Tile(node.Center, node.Valid, !node.Valid));
                    }
                }
                _grid = new TileGrid(_serializableNode.Bounds , _serializableNode.XAxis , _serializableNode.YAxis , _serializableNode.ZAxis, _serializableNode.Step, tiles);
            }
            else
            {
                _grid = null;
            }
        }
    }
}
