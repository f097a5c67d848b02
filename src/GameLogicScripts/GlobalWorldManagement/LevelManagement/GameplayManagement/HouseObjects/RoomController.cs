/*
 * Owns one room's parts and its mess. Initialize and RestoreFromSaveModel both start with
 * InitializeParts, which gathers the child walls, floors, ceilings and interior placers, links
 * them to this room and subscribes to HouseEvents; each method then sets up the parts in its own
 * way. The four lists of garbage, shards, dirty spots and holes are filled by restoring or by
 * GenerateDirt, shrink through destroy messages on HouseEvents and are written out by
 * GetSaveModel. Dirt and holes go on free tiles baked from each surface's tile grid.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    /// <summary>
    /// A room of the house: the walls, floors and ceilings among its children, and the garbage,
    /// glass shards, dirty spots and wall holes in it, saved under UniqueId. Dirt is put on free
    /// tiles of a floor's or wall's tile grid, so floors and walls carry a TileSurfaceBaker.
    /// </summary>
    public class RoomController : MonoBehaviour, ISubscriber
    {
        private const string DirtySpotPrefab = "DirtySpot";
        private const string WallHolePrefab = "BrickHole";
        /// <summary>
        /// Upper bound of the random hole count per wall in GenerateDirt; Random.Range(1, 4) yields
        /// 1 to 3.
        /// </summary>
        private const int MaxHolesPerWall = 3;

        /// <summary>
        /// Written into the save model and passed to garbage and dirty spots when they are set up.
        /// </summary>
        public string UniqueId;

        private WallController[] _walls;
        private FloorController[] _floors;
        private CeilingController[] _ceilings;
        /// <summary>
        /// Every wall, floor and ceiling surface, filled by InitializeParts; SetSurfaceState and
        /// ManualDestroy work over this list.
        /// </summary>
        private readonly List<InteractiveSurface> _surfaces = new List<InteractiveSurface>();

        /// <summary>
        /// These four lists are what the room saves and counts; entries leave them through
        /// ReceiveMessage or the clear methods.
        /// </summary>
        private readonly List<GarbageInteractive> _garbage = new List<GarbageInteractive>();
        private readonly List<VacuumCleanerGarbageInteractive> _shardsOfGlass = new List<VacuumCleanerGarbageInteractive>();
        private readonly List<DirtySpotInteractive> _dirtySpots = new List<DirtySpotInteractive>();
        private readonly List<BrickHoleInteractive> _wallHoles = new List<BrickHoleInteractive>();

        /// <summary>
        /// A room with no save: its parts take their plain state.
        /// </summary>
        public void Initialize()
        {
            InitializeParts();
            foreach (WallController wall in _walls) wall.Initialize();
            foreach (FloorController floor in _floors) floor.Initialize();
            foreach (CeilingController ceiling in _ceilings) ceiling.Initialize();

            // Published once every part is initialized, so listeners see a ready room;
            // RestoreFromSaveModel does not publish it.
            EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "RoomInitialized", this));
        }

        /// <summary>
        /// Parts missing from the save only initialize; the holes go back into their walls over
        /// the finish the walls saved.
        /// </summary>
        public void RestoreFromSaveModel(RoomSaveModel saveModel)
        {
            InitializeParts();
            foreach (WallController wall in _walls)
            {
                // Matched by UniqueId; a wall with no saved entry takes its plain state instead.
                WallSaveModel wallSave = saveModel.Walls.Find(model => model.UniqueId == wall.UniqueId);
                if (wallSave != null) wall.RestoreFromSaveModel(wallSave);
                else wall.Initialize();
            }

            foreach (FloorController floor in _floors)
            {
                FloorSaveModel floorSave = saveModel.Floors.Find(model => model.UniqueId == floor.UniqueId);
                if (floorSave != null) floor.RestoreFromSaveModel(floorSave);
                else floor.Initialize();
            }

            foreach (CeilingController ceiling in _ceilings)
            {
                CeilingSaveModel ceilingSave = saveModel.Ceilings.Find(model => model.UniqueId == ceiling.UniqueId);
                if (ceilingSave != null) ceiling.RestoreFromSaveModel(ceilingSave);
                else ceiling.Initialize();
            }

            // Each garbage piece is spawned at its saved pose under this room and given the room's
            // id.
            foreach (GarbageSaveModel garbageSave in saveModel.Garbage)
            {
                var garbage = Spawn(garbageSave.PrefabName, garbageSave.Position, garbageSave.Rotation).GetComponent<GarbageInteractive>();
                garbage.SetSaveModel(garbageSave, UniqueId);
                _garbage.Add(garbage);
            }

            foreach (ShardsOfGlassSaveModel shardsSave in saveModel.ShardsOfGlass)
            {
                var shards = Spawn(shardsSave.PrefabName, shardsSave.Position, shardsSave.Rotation).GetComponent<VacuumCleanerGarbageInteractive>();
                shards.SetSaveModel(shardsSave);
                _shardsOfGlass.Add(shards);
            }

            foreach (DirtySpotSaveModel spotSave in saveModel.DirtySpots)
            {
                var spot = Spawn(spotSave.PrefabName, spotSave.Position, spotSave.Rotation).GetComponent<DirtySpotInteractive>();
                // Among the restored mess, only spots get their saved scale back.
                spot.transform.localScale = spotSave.Scale;
                spot.SetSaveModel(spotSave, UniqueId);
                _dirtySpots.Add(spot);
            }

            // Holes come last, after the walls have restored their finish. A hole is spawned only
            // for the wall whose UniqueId matches its SurfaceId, so a hole that matches no wall is
            // never spawned.
            foreach (WallController wall in _walls)
            {
                var holes = new List<BrickHoleInteractive>();
                foreach (BrickHoleSaveModel holeSave in saveModel.WallHoles)
                {
                    if (holeSave.SurfaceId != wall.UniqueId) continue;
                    var hole = Spawn(holeSave.PrefabName, holeSave.Position, holeSave.Rotation).GetComponent<BrickHoleInteractive>();
                    hole.SetSaveModel(holeSave);
                    holes.Add(hole);
                }

                // Walls with no saved holes are skipped inside SetWallHoles.
                SetWallHoles(wall, holes);
            }
        }

        public RoomSaveModel GetSaveModel()
        {
            // Built from the live parts and lists, so collected garbage and cleaned spots are
            // absent from the save.
            var saveModel = new RoomSaveModel();
            saveModel.RoomUniqueId = UniqueId;
            foreach (WallController wall in _walls) saveModel.Walls.Add(wall.GetSaveModel());
            foreach (FloorController floor in _floors) saveModel.Floors.Add(floor.GetSaveModel());
            foreach (CeilingController ceiling in _ceilings) saveModel.Ceilings.Add(ceiling.GetSaveModel());
            foreach (GarbageInteractive garbage in _garbage) saveModel.Garbage.Add(garbage.GetSaveModel());
            foreach (VacuumCleanerGarbageInteractive shards in _shardsOfGlass) saveModel.ShardsOfGlass.Add(shards.GetSaveModel());
            foreach (DirtySpotInteractive spot in _dirtySpots) saveModel.DirtySpots.Add(spot.GetSaveModel());
            foreach (BrickHoleInteractive hole in _wallHoles) saveModel.WallHoles.Add(hole.GetSaveModel());
            return saveModel;
        }

        /// <summary>
        /// Every surface of that part of the room takes the item, without notification.
        /// </summary>
        public void SetSurfaceState(BuildingPart buildingPart, ItemBase item)
        {
            foreach (InteractiveSurface surface in _surfaces)
            {
                // Surfaces of other parts are untouched; for example, a Floor item leaves walls
                // and ceilings as they are.
                if (surface.BuildingPart == buildingPart) surface.SetState(item);
            }
        }

        /// <summary>
        /// Places each piece where the template puts it relative to the room and announces it
        /// as placed furniture.
        /// </summary>
        public void SpawnFurnitureInRoom(List<RoomTemplate.FurnitureTemplate> furniture, bool isFree)
        {
            foreach (RoomTemplate.FurnitureTemplate piece in furniture)
            {
                // Instantiated with no parent, so the piece is not a child of the room. Its pose
                // is converted below from room-local template values to world space.
                var placedController = AssetResourcesManager.InstantiateFromReference(piece.Item.PrefabsProperties.Prefab, null).GetComponent<FurnitureItemPlacedController>();
                placedController.Initialize(piece.Item, isFree, this);
                // TransformPoint applies the room's position, rotation and scale; the rotation
                // combines the room's rotation with the template's Euler angles.
                placedController.GetCachedTransform().position = transform.TransformPoint(piece.Position);
                placedController.GetCachedTransform().rotation = transform.rotation * Quaternion.Euler(piece.Rotation);

                // Both events go out for each piece, so a template with three pieces sends three
                // ItemPlacedInRoom messages.
                EventBus.Instance.Publish(Topic.FurnitureUpdateEvents, new FurnitureUpdateMessage(placedController, FurnitureUpdateType.Placed));
                EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "ItemPlacedInRoom", UniqueId));
            }
        }

        /// <summary>
        /// Puts roomDirt dirty spots and roomGarbage pieces of the garbageType prefab (garbage, or
        /// glass shards for the vacuum cleaner) on free floor tiles, and one to MaxHolesPerWall
        /// holes on free tiles of each wall when canCreateWallHoles. What finds no free tile is
        /// left out.
        /// </summary>
        public void GenerateDirt(string garbageType, int roomDirt, int roomGarbage, bool canCreateWallHoles)
        {
            for (int i = 0; i < roomDirt; i++)
            {
                // Each spot picks a floor at random, so several spots can land on one floor; with
                // ints, Random.Range(0, Length) returns 0 to Length - 1.
                FloorController floor = _floors[Random.Range(0, _floors.Length)];
                GameObject spawned = SpawnOnFreeTile(floor.InteractiveSurface, DirtySpotPrefab);
                // With no free tile this spot is dropped and the loop goes on, so fewer than
                // roomDirt spots may appear.
                if (spawned == null) continue;
                var spot = spawned.GetComponent<DirtySpotInteractive>();
                // Spots record the floor they lie on as well as the room.
                spot.Initialize(floor.UniqueId, DirtySpotPrefab, UniqueId);
                _dirtySpots.Add(spot);
            }

            for (int i = 0; i < roomGarbage; i++)
            {
                FloorController floor = _floors[Random.Range(0, _floors.Length)];
                GameObject spawned = SpawnOnFreeTile(floor.InteractiveSurface, garbageType);
                if (spawned == null) continue;
                var garbage = spawned.GetComponent<GarbageInteractive>();
                // The spawned prefab carries either GarbageInteractive or, for glass shards,
                // VacuumCleanerGarbageInteractive; the component found decides which list takes
                // the object.
                if (garbage != null)
                {
                    garbage.Initialize(garbageType, UniqueId);
                    _garbage.Add(garbage);
                }
                else
                {
                    var shards = spawned.GetComponent<VacuumCleanerGarbageInteractive>();
                    // Shards receive the floor id and the prefab name, not the room id.
                    shards.Initialize(floor.UniqueId, garbageType);
                    _shardsOfGlass.Add(shards);
                }
            }

            // Without permission for holes, floors still get their dirt and garbage, but walls
            // stay untouched.
            if (!canCreateWallHoles) return;
            foreach (WallController wall in _walls)
            {
                var holes = new List<BrickHoleInteractive>();
                // The count is drawn once per wall, as 1, 2 or 3; a wall whose grid runs out of
                // free tiles stops early with fewer holes.
                for (int i = Random.Range(1, MaxHolesPerWall + 1); i > 0; i--)
                {
                    GameObject spawned = SpawnOnFreeTile(wall.InteractiveSurface, WallHolePrefab);
                    if (spawned == null) break;
                    var hole = spawned.GetComponent<BrickHoleInteractive>();
                    hole.Initialize(WallHolePrefab, wall.UniqueId);
                    holes.Add(hole);
                }

                // Holes reach the room's list and the wall surface together; an empty list changes
                // nothing.
                SetWallHoles(wall, holes);
            }
        }

        public int GetGarbageCountInThisRoom()
        {
            // Counts garbage and glass shards together; dirty spots and holes have their own
            // counts.
            return _garbage.Count + _shardsOfGlass.Count;
        }

        public void RemoveAllGarbage()
        {
            foreach (GarbageInteractive garbage in _garbage) Destroy(garbage.gameObject);
            foreach (VacuumCleanerGarbageInteractive shards in _shardsOfGlass) Destroy(shards.gameObject);
            // The lists are cleared after the loops, since removing items from a List while
            // iterating over it throws.
            _garbage.Clear();
            _shardsOfGlass.Clear();
        }

        public int GetDirtySpotsCountInThisRoom()
        {
            return _dirtySpots.Count;
        }

        public int GetWallHolesCountInThisRoom()
        {
            return _wallHoles.Count;
        }

        /// <summary>
        /// A holed wall goes back to the finish under its holes, which takes the holes away.
        /// </summary>
        public void ClearAllDirtySpotsAndWallHoles()
        {
            // Only walls in the WithHoles state change below; _wallHoles is not cleared here and
            // shrinks only through HoleDestroy messages.
            foreach (DirtySpotInteractive spot in _dirtySpots) Destroy(spot.gameObject);
            _dirtySpots.Clear();
            foreach (WallController wall in _walls)
            {
                InteractiveSurface surface = wall.InteractiveSurface;
                if (surface.CurrentSurfaceState == SurfaceState.WithHoles)
                    surface.SetState(surface.GetSaveModel().AppliedItem, true);
            }
        }

        public void ManualDestroy()
        {
            // Undoes the subscription made by InitializeParts; the mess objects themselves are not
            // destroyed here.
            EventBus.Instance.Unsubscribe(Topic.HouseEvents, this);
            foreach (InteractiveSurface surface in _surfaces) surface.ManualDestroy();
        }

        /// <summary>
        /// Collected garbage, cleaned spots and removed holes leave the room's lists.
        /// </summary>
        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            switch (baseMessage.MessageName)
            {
                case "DestroyGarbage":
                    // An as-cast gives null for any other type, and List.Remove returns false for
                    // an absent item, so foreign data leaves the lists unchanged.
                    _garbage.Remove(baseMessage.CustomData as GarbageInteractive);
                    break;
                case "DestroyVacuumCleanerGarbage":
                    _shardsOfGlass.Remove(baseMessage.CustomData as VacuumCleanerGarbageInteractive);
                    break;
                case "DestroyDirtySpot":
                    _dirtySpots.Remove(baseMessage.CustomData as DirtySpotInteractive);
                    break;
                case "HoleDestroy":
                    _wallHoles.Remove(baseMessage.CustomData as BrickHoleInteractive);
                    break;
            }
        }

        private void InitializeParts()
        {
            // GetComponentsInChildren also searches this object itself, and by default it skips
            // inactive children.
            _walls = GetComponentsInChildren<WallController>();
            _floors = GetComponentsInChildren<FloorController>();
            _ceilings = GetComponentsInChildren<CeilingController>();
            // Interior placers are linked to the room but are kept in no list.
            foreach (InteriorPlacer placer in GetComponentsInChildren<InteriorPlacer>())
            {
                placer.SetParentRoom(this);
            }

            foreach (WallController wall in _walls)
            {
                wall.SetParentRoom(this);
                _surfaces.Add(wall.InteractiveSurface);
            }

            foreach (FloorController floor in _floors)
            {
                floor.SetParentRoom(this);
                _surfaces.Add(floor.InteractiveSurface);
            }

            foreach (CeilingController ceiling in _ceilings)
            {
                ceiling.SetParentRoom(this);
                _surfaces.Add(ceiling.InteractiveSurface);
            }

            // Subscribed here rather than in Initialize, so restored rooms also receive the
            // destroy messages.
            EventBus.Instance.Subscribe(Topic.HouseEvents, this);
        }

        private void SetWallHoles(WallController wall, List<BrickHoleInteractive> holes)
        {
            // Keeps walls without holes from receiving an empty list.
            if (holes.Count == 0) return;
            _wallHoles.AddRange(holes);
            wall.InteractiveSurface.SetWallHoles(holes);
        }

        private GameObject Spawn(string prefabName, Vector3 position, Vector3 localEulerAngles)
        {
            // Spawned under this room's object; the position is set in world space, but the angles
            // are local, relative to the room.
            GameObject spawned = AssetResourcesManager.InstantiateFromReference(prefabName, gameObject);
            spawned.transform.position = position;
            spawned.transform.localEulerAngles = localEulerAngles;
            return spawned;
        }

        /// <summary>
        /// The object lies on a random free tile of the surface, its up along the surface's
        /// normal; null when no tile is free.
        /// </summary>
        private GameObject SpawnOnFreeTile(InteractiveSurface surface, string prefabName)
        {
            // The tile grid is baked again on every call, once for each object spawned.
            TileGrid grid = surface.TileSurfaceBaker.BakeTiles();
            // FindArea(1, 1) lists single free tiles; the x and y of each Vector4 are read back as
            // grid indices by GetTile below.
            List<Vector4> freeTiles = grid.FindArea(1, 1);
            if (freeTiles.Count == 0) return null;

            Vector4 tile = freeTiles[Random.Range(0, freeTiles.Count)];
            GameObject spawned = AssetResourcesManager.InstantiateFromReference(prefabName, gameObject);
            spawned.transform.position = grid.GetTile((int) tile.x, (int) tile.y).Center;
            spawned.transform.rotation = Quaternion.LookRotation(grid.GetZAxis(), -grid.GetYAxis());
            return spawned;
        }
    }
}
