/*
 * Keeps a grid of lawn tiles with one state byte each (invalid, can grow, normal, overgrown) and
 * shows grass objects only for tiles near the player. The state array is saved through
 * GrassSaveModel, which packs two bits per tile, run-length encodes the bytes and stores them as
 * Base64. Tiles are rechecked for blocking objects by capsule tests against GrassModifier objects
 * on layer 12, which are switched on only while a check runs. ManualUpdate spawns pooled grass
 * within the draw radius every 0.25 s and pools the rest. Trimming and growing change states in a
 * 3×3 block around a hit point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace
{
    /// <summary>
    /// Wraps the state array for saving. The JSON holds BytesCount, the tile count, and
    /// GrassStates, the encoded string.
    /// </summary>
    public class GrassSaveModel
    {
        public byte[] GrassStates;
            
        public GrassSaveModel(JSONObject json = null)
        {
            // Both fields are needed. Otherwise the array is empty, and RestoreFromSaveData then
            // rejects it unless the lawn has no tiles.
            if (json != null && json.HasField("GrassStates") && json.HasField("BytesCount"))
            {
                DecompressArray(json.GetStringField("GrassStates"), json.GetIntField("BytesCount"));
            }
            else
            {
                GrassStates = new byte[0];
            }
        }

        public JSONObject GetSerializedJson()
        {
            JSONObject json = new JSONObject();
            // An empty or null array writes an empty object, which the constructor reads back as
            // an empty array.
            if (GrassStates != null && GrassStates.Length > 0)
            {
                json.AddField("BytesCount", GrassStates.Length);
                json.AddField("GrassStates", CompressArray());
            }
            return json;
        }

        /// <summary>
        /// Example: states 2,2,2,2,3 pack into bytes 170 (2+8+32+128) and 3, which encode as the
        /// pairs [1,170,1,3].
        /// </summary>
        private string CompressArray()
        {
            int totalTiles = GrassStates.Length;
            // Four tiles fit in one byte, rounded up: 5 tiles need 2 bytes.
            byte[] compressed = new byte[Mathf.CeilToInt(totalTiles / 4f)];
            byte currentByte = 0;
            int slot = 0;
            int index;
            for (index = 0; index < totalTiles; index++)
            {
                // Tile values are shifted into bits slot and slot+1, lowest bits first. Only
                // values 0–3 fit, which covers all four state constants.
                currentByte = (byte) (currentByte | (GrassStates[index] << slot));
                
                slot += 2;
                if (slot == 8)
                {
                    // At the fourth tile of a group, index/4 gives that group's byte: tile 3 goes
                    // to byte 0 and tile 7 to byte 1.
                    compressed[index / 4] = currentByte;
                    slot = 0;
                    currentByte = 0;
                }
            }
            // When the tile count is not a multiple of 4, the last byte is partly filled and its
            // unused high bits stay 0.
            if (slot > 0)
            {
                compressed[compressed.Length - 1] = currentByte;
            }
            
            // закодируем набор. Из-за того что в нашей системе может пройои изменение, но не больше 3х тайлов
            // то и кол-во последовательностей будет маленьким и на выходе мы получим данных меньше, чем в сжатом массиве
            List<byte> encoded = new List<byte>();
            // Run-length pass: each run of equal bytes becomes a pair of (count, value).
            totalTiles = compressed.Length;
            // A count of 0 means no run is open yet. If the first byte happens to be 255, the else
            // branch simply starts counting it.
            byte getByte = 255;
            byte totalFound = 0;
            for (int tileIndex = 0; tileIndex < totalTiles; tileIndex++)
            {
                byte value = compressed[tileIndex];
                // A run is closed at 255 so its count fits in a byte. Longer runs become several
                // pairs with the same value.
                if (value != getByte || totalFound == 255)
                {
                    if (totalFound > 0)
                    {
                        encoded.Add(totalFound);
                        encoded.Add(getByte);
                    }
                    totalFound = 1;
                    getByte = value;
                }
                else
                {
                    totalFound++;
                }
            }
            if (totalFound > 0)
            {
                encoded.Add(totalFound);
                encoded.Add(getByte);
            }
            
            // Base64 lets the binary data sit in a JSON string field.
            return System.Convert.ToBase64String(encoded.ToArray());
        }

        /// <summary>
        /// Reverses CompressArray. Each (count, value) pair adds count copies of the byte's four
        /// 2-bit tiles, in the same low-to-high order.
        /// </summary>
        private void DecompressArray(string input, int bytesCount)
        {
            List<byte> decodeList = new List<byte>();
            byte[] compressed = System.Convert.FromBase64String(input);
            int totalBytes = compressed.Length;
            // The input is read two bytes at a time, as the pairs written by CompressArray.
            for (int index = 0; index < totalBytes; index += 2)
            {
                byte totalData = compressed[index];
                byte decodeData = compressed[index + 1];
                for (int decodeIndex = 0; decodeIndex < totalData; decodeIndex++)
                {
                    // These masks take bits 0–1, 2–3, 4–5 and 6–7 in turn, each shifted down to
                    // 0–3.
                    decodeList.Add((byte)(decodeData & 3));
                    decodeList.Add((byte)((decodeData & (3 << 2)) >> 2));
                    decodeList.Add((byte)((decodeData & (3 << 4)) >> 4));
                    decodeList.Add((byte)((decodeData & (3 << 6)) >> 6));
                }
            }
            
            // удаляем оставшиеся байты
            if (decodeList.Count > bytesCount)
            {
                // Example: [1,170,1,3] expands to 8 values, 2,2,2,2,3,0,0,0, and with BytesCount 5
                // the three padding zeros are cut.
                decodeList.RemoveRange(bytesCount, decodeList.Count - bytesCount);
            }
            GrassStates = decodeList.ToArray();
        }
    }
    
    public class GrassManager : MonoBehaviour, ISavingGameLocationComponent
    {
        #region Params

        #region Const

        /// <summary>
        /// Tile edge length in both x and z. It is also the radius and length of the validity
        /// capsule and the grow-tween duration.
        /// </summary>
        private const float Step = 0.4f;

        // состояния трав в сейве
        private const byte InvalidTile = 0;

        /// <summary>
        /// The states are ordered so that any value of CanGrowUp or below has no visible grass.
        /// </summary>
        private const byte CanGrowUp = 1;
        private const byte NormalGrass = 2;
        private const byte Overgrown = 3;

        #endregion

        #region Editor

        /// <summary>
        /// Size.y is used as the tile count along z, the depth in index = x * depth + z.
        /// </summary>
        public Vector2 Size;
        public Material GrassMaterial;
        /// <summary>
        /// Used for overgrown tiles; both materials get the same draw-distance value.
        /// </summary>
        public Material OvergrownGrassMaterial;

        /// <summary>
        /// Per-tile layout, indexed like _grassStates: index = x * depth + z.
        /// </summary>
        [HideInInspector, SerializeField] private GrassTileInfo[] _grassTiles;

        #endregion

        #region State

        private Transform _target;
        /// <summary>
        /// Squared horizontal radius in which grass is shown, 49 by default (7 units), so distances
        /// can be compared without a square root.
        /// </summary>
        private float _sqrDistanceToEnableGrass = (7f * 7f);

        private float _timer;
        private Vector3 _lastCheckPosition;
        /// <summary>
        /// After a restore or the first GetSaveData this is the same array object as
        /// _saveModel.GrassStates, so state edits are saved without copying.
        /// </summary>
        private byte[] _grassStates;
        private GrassSaveModel _saveModel;
        /// <summary>
        /// Set on every state change and read by the save system through IsDirty.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Handle of the running validation coroutine, so a new async or sync pass can stop it
        /// first.
        /// </summary>
        private Coroutine _asyncTileUpdate;

        /// <summary>
        /// Maps a tile index to the grass object currently shown for it.
        /// </summary>
        private readonly Dictionary<int, Transform> _activeGrass = new Dictionary<int, Transform>();
        /// <summary>
        /// Pool of disabled grass objects, reused before anything is instantiated.
        /// </summary>
        private readonly List<Transform> _inactiveGrass = new List<Transform>();
        /// <summary>
        /// Measures the per-frame time budget in UpdateTileInfoCoroutine.
        /// </summary>
        private readonly Stopwatch _watch = new Stopwatch();

        /// <summary>
        /// Selects the low prefab for newly created grass objects.
        /// </summary>
        private bool _useLowGrass;

        #endregion

        #endregion
        
        #region Initialize and destroy
                
        public void Initialize()
        {
            // The player transform may still be null here; ManualUpdate fetches it again when
            // needed.
            _target = GlobalWorldController.Instance.LevelManager.GameplayManager.Player.CachedTransform;
            SaveLoadManager.Instance.SceneComponentSaver.AddComponentToSaveList(this);
        }

        public void RestoreFromSaveData()
        {
            // An empty or missing string falls through to defaults.
            var saveData = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
            if (!string.IsNullOrEmpty(saveData))
            {
                var gsm = new GrassSaveModel(new JSONObject(saveData));
                // A save made for a different tile count is ignored and replaced by defaults.
                if (gsm.GrassStates.Length == _grassTiles.Length)
                {
                    _saveModel = gsm;
                    _grassStates = _saveModel.GrassStates;
                    // Loaded states are rechecked against current obstacles; the early return
                    // skips the defaults.
                    UpdateTileInfo();
                    return;
                }
            }
            
            InitializeDefault();
        }

        #endregion

        #region Public logic

        /// <summary>
        /// Стригем траву
        /// </summary>
        /// <param name="hitPoint">Точка взаимодействия</param>
        /// <returns>true если удалось стригнуть хоть одну травинку</returns>
        public bool TryTrimGrass(Vector3 hitPoint)
        {
            // Converts the hit point into local offsets from this object's position, in tiles of
            // size Step.
            Vector3 position = hitPoint - transform.position;
            // The block starts one tile before the hit: local x 1.0 gives floor(2.5) - 1 = 1,
            // covering columns 1–3. It is clamped to 0 at the lawn edge.
            int x = Mathf.Max(0, Mathf.FloorToInt(position.x / Step) - 1);
            int z = Mathf.Max(0, Mathf.FloorToInt(position.z / Step) - 1);
            int depth = (int) Size.y;
            bool trimmed = false;
            for (int dx = 0; dx < 3; dx++)
            {
                for (int dz = 0; dz < 3; dz++)
                {
                    // The index is x * depth + z. A z past the last row is skipped, or it would
                    // land in the next column.
                    int index = (x + dx) * depth + (z + dz);
                    if (z + dz < depth && index < _grassTiles.Length)
                    {
                        byte state = _grassStates[index];
                        // Only overgrown tiles are trimmed; normal, can-grow and invalid tiles are
                        // left as they are.
                        if (state == Overgrown)
                        {
                            _grassStates[index] = NormalGrass;

                            Transform grass;
                            if (_activeGrass.TryGetValue(index, out grass))
                            {
                                // Scales the overgrown object from height 14 down to 7, and swaps
                                // to the normal material once the tween completes.
                                grass.DOScale(new Vector3(7f, 7f, 7f), 0.25f)
                                    .OnComplete(() =>
                                    {
                                        grass.GetComponent<Renderer>().sharedMaterial = GrassMaterial;
                                    });
                            }
                            SetDirty(true);
                            trimmed = true;
                        }
                    }
                }
            }

            return trimmed;
        }
        
        /// <summary>
        /// Вырастить траву в указанной точке
        /// </summary>
        /// <param name="hitPoint">Точка влияния</param>
        public void TryGrowGrass(Vector3 hitPoint)
        {
            Vector3 position = hitPoint - transform.position;
            int x = Mathf.Max(0, Mathf.FloorToInt(position.x / Step) - 1);
            int z = Mathf.Max(0, Mathf.FloorToInt(position.z / Step) - 1);
            int depth = (int) Size.y;
            for (int dx = 0; dx < 3; dx++)
            {
                for (int dz = 0; dz < 3; dz++)
                {
                    int index = (x + dx) * depth + (z + dz);
                    if (z + dz < depth && index < _grassTiles.Length)
                    {
                        byte state = _grassStates[index];
                        // Only tiles marked can-grow gain grass, so growing never changes normal
                        // or overgrown tiles.
                        if (state == CanGrowUp)
                        {
                            _grassStates[index] = NormalGrass;

                            Transform grass;
                            // A new object starts flat (y scale 0) and rises to height 7 over Step
                            // seconds. It is made even when the player is far away, and the next
                            // scan after the player moves pools it again.
                            if (!_activeGrass.TryGetValue(index, out grass))
                            {
                                GrassTileInfo t = _grassTiles[index];
                                grass = GetGrassObject();
                                grass.position = t.GrassPosition;
                                grass.localRotation = Quaternion.AngleAxis(Random.Range(0, 360), t.Normal); 
                                grass.localScale = new Vector3(7f, 0f, 7f);
                                grass.DOScale(new Vector3(7f, 7f, 7f), Step)
                                    .SetEase(Ease.OutQuad);
                                grass.GetComponent<Renderer>().sharedMaterial = GrassMaterial;
                                _activeGrass[index] = grass;
                            }
                            SetDirty(true);
                        }
                    }
                }
            }
        }

        #endregion

        #region Protected logic

        private void InitializeDefault()
        {
            // Every tile is rebuilt from scratch here, so any earlier states are discarded.
            _grassStates = new byte[_grassTiles.Length];
            
            // если мы на работе, то сделаем траву подстриженой по умолчанию
            byte defaultGrassState = !GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController.IsOnWorkNow() ? Overgrown : NormalGrass;
            for (int i = _grassTiles.Length-1; i >= 0; i--)
            {
                GrassTileInfo tile = _grassTiles[i];
                // Tiles marked invalid in the layout get state 0 and never show grass.
                _grassStates[i] = tile.Valid ? defaultGrassState : InvalidTile;
            }
            // The capsule pass then marks blocked tiles invalid, and the grid is flagged for
            // saving.
            UpdateTileInfo();
            SetDirty(true);
        }

        /// <summary>
        /// Установить новое ограничение дистанции на отрисовку травы
        /// 0: 3.0f
        /// 1: 7.0f
        /// 2: 7.0f (без LowGrass модели)
        /// 3: 14.0f
        /// 4: 16.0f
        /// </summary>
        /// <param name="level"></param>
        public void SetDrawDistanceLevel(int level)
        {
            bool oldUseLowGrass = _useLowGrass;
            // Any level outside 0–4 keeps the previous distance and prefab choice, but the
            // materials are still updated below.
            switch (level)
            {
                case 0:
                    _sqrDistanceToEnableGrass = Mathf.Pow(3f, 2);
                    _useLowGrass = true;
                    break;
                case 1:
                    _sqrDistanceToEnableGrass = Mathf.Pow(7f, 2);
                    _useLowGrass = true;
                    break;
                case 2:
                    _sqrDistanceToEnableGrass = Mathf.Pow(7f, 2);
                    _useLowGrass = false;
                    break;
                case 3:
                    _sqrDistanceToEnableGrass = Mathf.Pow(14f, 2);
                    _useLowGrass = true;
                    break;
                case 4:
                    _sqrDistanceToEnableGrass = Mathf.Pow(16f, 2);
                    _useLowGrass = false;
                    break;
            }
            // The squared distance is also passed to both grass materials through the
            // _MaxDrawSqrDistance property.
            GrassMaterial.SetFloat("_MaxDrawSqrDistance", _sqrDistanceToEnableGrass);
            OvergrownGrassMaterial.SetFloat("_MaxDrawSqrDistance", _sqrDistanceToEnableGrass);

            // Pooled and shown objects are built from the old prefab, so all of them are destroyed
            // when the prefab choice changes.
            if (oldUseLowGrass != _useLowGrass)
            {
                foreach (var g in _activeGrass)
                {
                    Destroy(g.Value.gameObject);
                }
                _activeGrass.Clear();
                

                foreach (var g in _inactiveGrass)
                {
                    Destroy(g.gameObject);
                }
                _inactiveGrass.Clear();

                // Resetting the last position makes the next UpdateNearGrass see movement and
                // rebuild nearby grass with the new prefab.
                _lastCheckPosition = Vector3.zero;
            }
        }

        #endregion
        
        #region Inner methods

        #region GameLoop

        public void ManualUpdate(float deltaTime)
        {
            _timer -= deltaTime;
            if (_timer <= 0f)
            {
                // Nearby grass is rescanned at most every 0.25 s rather than every frame.
                _timer = 0.25f;

                if (_target == null)
                {
                    _target = GlobalWorldController.Instance.LevelManager.GameplayManager.Player.CachedTransform;
                }
                UpdateNearGrass();
            }
        }

        #endregion
        
        #region Logic

        public void ManualDestroy()
        {
            // Removes this component from the save list.
            SaveLoadManager.Instance.SceneComponentSaver.RemoveComponentFromSaveList(this);
        }

        public void UpdateTileInfoAsync()
        {
            if (_asyncTileUpdate != null)
            {
                StopCoroutine(_asyncTileUpdate);
            }
            // Any running pass is stopped first, so only one validation coroutine runs at a time.
            _asyncTileUpdate = StartCoroutine(UpdateTileInfoCoroutine());
        }
        
        public void UpdateTileInfo()
        {
            // Stops an async pass so the two passes don't interleave.
            if (_asyncTileUpdate != null)
            {
                StopCoroutine(_asyncTileUpdate);
            }
            // Modifiers are only active during the capsule checks and are hidden again afterwards.
            GrassModifier.ActivateAllModifiers();
            for (int i = _grassTiles.Length-1; i >= 0; i--)
            {
                ValidateTile(i);
            }
            GrassModifier.DeactivateAllModifiers();
            SetDirty(true);
        }

        /// <summary>
        /// Counts overgrown and can-grow tiles as not trimmed; normal and invalid tiles are left
        /// out.
        /// </summary>
        public int GetNotTrimmedGrassCount()
        {
            int count = 0;
            int totalTiles = _grassStates.Length;
            for (int tileIndex = 0; tileIndex < totalTiles; tileIndex++)
            {
                byte state = _grassStates[tileIndex];
                if (state == Overgrown || state == CanGrowUp)
                {
                    count++;
                }
            }

            return count;
        }

        public void TrimAllGrass()
        {
            int totalTiles = _grassStates.Length;
            for (int tileIndex = 0; tileIndex < totalTiles; tileIndex++)
            {
                byte state = _grassStates[tileIndex];
                // Can-grow tiles are turned into normal grass too, so the count from
                // GetNotTrimmedGrassCount drops to zero.
                if (state == Overgrown || state == CanGrowUp)
                {
                    _grassStates[tileIndex] = NormalGrass;
                    
                    Transform grass;
                    // A shown object still has the overgrown scale and material, so it is pooled
                    // and rebuilt as normal grass by UpdateNearGrass.
                    if (_activeGrass.TryGetValue(tileIndex, out grass))
                    {
                        _activeGrass.Remove(tileIndex);
                        DeactivateGrass(grass);
                    }
                }
            }

            // Forces the following UpdateNearGrass to rescan even if the player has not moved.
            _lastCheckPosition = Vector3.zero;
            UpdateNearGrass();
            SetDirty(true);
        }

        private void UpdateNearGrass()
        {
            if (_target == null)
            {
                return;
            }

            // A full scan of every tile runs only when the player has moved since the last scan.
            if (_lastCheckPosition != _target.position)
            {
                _lastCheckPosition = _target.position;

                int totalTiles = _grassTiles.Length;
                for (int index = 0; index < totalTiles; index++)
                {
                    GrassTileInfo tile = _grassTiles[index];
                    byte currentState = _grassStates[index];
                    
                    // Invalid and can-grow tiles show nothing.
                    if (!tile.Valid || currentState <= CanGrowUp)
                    {
                        continue;
                    }

                    Vector3 dp = tile.Center - _lastCheckPosition;
                    // Height is ignored, so slopes don't affect the draw radius.
                    dp.y = 0f;
                    float sqrDistance = dp.sqrMagnitude;
                    // A value of 1 or less means inside the radius: with the default 49, a tile 5
                    // units away gives 25/49 and is shown.
                    float t = sqrDistance / _sqrDistanceToEnableGrass;
                    if (t <= 1f)
                    {
                        Transform grass;
                        // Existing objects are kept as they are, which is why state changes
                        // elsewhere pool or retween them themselves.
                        if (!_activeGrass.TryGetValue(index, out grass))
                        {
                            grass = GetGrassObject();
                            grass.position = tile.GrassPosition;
                            grass.localRotation = Quaternion.AngleAxis(Random.Range(0, 360), tile.Normal);
                            if (currentState == NormalGrass)
                            {
                                grass.localScale = new Vector3(7f, 7f, 7f);
                                grass.GetComponent<Renderer>().sharedMaterial = GrassMaterial;
                            }
                            else
                            {
                                // Overgrown grass is twice the normal height.
                                grass.localScale = new Vector3(7f, 14f, 7f);
                                grass.GetComponent<Renderer>().sharedMaterial = OvergrownGrassMaterial;
                            }
                            _activeGrass[index] = grass;
                        }
                    }
                    else
                    {
                        // Grass outside the radius goes back to the pool.
                        Transform grass;
                        if (_activeGrass.TryGetValue(index, out grass))
                        {
                            _activeGrass.Remove(index);
                            DeactivateGrass(grass);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Takes the most recently pooled object, or instantiates a new one when the pool is empty.
        /// </summary>
        private Transform GetGrassObject()
        {
            Transform t;
            if (_inactiveGrass.Count > 0)
            {
                t = _inactiveGrass[_inactiveGrass.Count - 1];
                _inactiveGrass.RemoveAt(_inactiveGrass.Count - 1);
            }
            else
            {
                // The prefab follows the current _useLowGrass, which is why SetDrawDistanceLevel
                // empties the pool when that flag changes.
                t = AssetResourcesManager.InstantiateFromReference(_useLowGrass ? "GrassLowPrefab" : "GrassPrefab", gameObject).transform;
            }
            t.gameObject.SetActive(true);
            return t;
        }

        private void DeactivateGrass(Transform grass)
        {
            grass.gameObject.SetActive(false);
            _inactiveGrass.Add(grass);
        }

        #endregion

        #region CoroutineAPI

        private IEnumerator UpdateTileInfoCoroutine()
        {
            GrassModifier.ActivateAllModifiers();

            // пропустим фрейм чтобы точно отработали все зависимости
            yield return new WaitForEndOfFrame();

            // Validation takes at most about 4 ms per frame, then resumes at the end of the next
            // frame.
            _watch.Reset();
            _watch.Start();
            for (int tileIndex = _grassTiles.Length - 1; tileIndex >= 0; tileIndex--)
            {
                ValidateTile(tileIndex);

                if (_watch.ElapsedMilliseconds >= 4)
                {
                    yield return new WaitForEndOfFrame();
                    _watch.Reset();
                    _watch.Start();
                }
            }
            // Modifiers are hidden and the grid is flagged once every tile has been checked.
            GrassModifier.DeactivateAllModifiers();
            SetDirty(true);
        }

        private void ValidateTile(int tileIndex)
        {
            GrassTileInfo tile = _grassTiles[tileIndex];
            // Tiles invalid in the layout are never tested.
            if (!tile.Valid)
            {
                return;
            }
            bool wasValid = _grassStates[tileIndex] != InvalidTile;
            // The capsule runs from the tile center along its normal for Step, with radius Step,
            // and only layer 12 is tested, where GrassModifier objects sit.
            bool isValid = !Physics.CheckCapsule(tile.Center, tile.Center + tile.Normal * Step, Step, (1 << 12));
            // State changes only when validity flips. A tile that stays clear keeps normal or
            // overgrown, and a newly cleared tile becomes can-grow, with no grass until
            // TryGrowGrass.
            if (wasValid != isValid)
            {
                _grassStates[tileIndex] = isValid ? CanGrowUp : InvalidTile;
                Transform grass;
                // The tile's shown grass goes back to the pool, since neither new state shows
                // grass.
                if (_activeGrass.TryGetValue(tileIndex, out grass))
                {
                    _activeGrass.Remove(tileIndex);
                    DeactivateGrass(grass);
                }
            }
        }
        #endregion
        
        #endregion
        
        #region SaveSystem

        public string GetComponentName()
        {
            // Key under which the save system stores this component's data.
            return "grass_manager";
        }

        public string GetSaveData()
        {
            // Created lazily on the first save and sharing the _grassStates array.
            if (_saveModel == null)
            {
                _saveModel = new GrassSaveModel();
                _saveModel.GrassStates = _grassStates;
            }
            return _saveModel.GetSerializedJson().ToString();
        }

        public bool IsDirty()
        {
            return _isDirty;
        }

        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }
        #endregion
        
        /// <summary>
        /// Serializable so Unity can store the precomputed tile array in the hidden field.
        /// </summary>
        [System.Serializable]
        private struct GrassTileInfo
        {
            /// <summary>
            /// Tile center, used for the player distance and as the base of the capsule check.
            /// </summary>
            public Vector3 Center;
            /// <summary>
            /// Where the grass object is placed.
            /// </summary>
            public Vector3 GrassPosition;
            /// <summary>
            /// Axis for the random spin of the grass and direction of the capsule.
            /// </summary>
            public Vector3 Normal;
            /// <summary>
            /// Fixed layout validity; a false tile is never shown or rechecked.
            /// </summary>
            public bool Valid;

            public GrassTileInfo(Vector3 center, Vector3 grassPosition, Vector3 normal, bool valid)
            {
                Center = center;
                GrassPosition = grassPosition;
                Normal = normal;
                Valid = valid;
            }
        }
    }

    /// <summary>
    /// Marks an obstacle that blocks grass. Each instance registers itself in a static list and
    /// stays hidden except while GrassManager runs a validation pass.
    /// </summary>
    public class GrassModifier : MonoBehaviour
    {
        /// <summary>
        /// Static list of every registered modifier, shared by all grass managers.
        /// </summary>
        public static readonly List<GrassModifier> AllModifiers = new List<GrassModifier>(); 

        private void Start()
        {
            // Layer 12 is the only layer the capsule check in ValidateTile tests.
            NGUITools.SetLayer(gameObject, 12);
            // The Contains check keeps an instance from being listed twice.
            if (!AllModifiers.Contains(this))
            {
                AllModifiers.Add(this);
            }
            // Hidden after registering, so it only blocks grass while a check switches it on.
            gameObject.SetActive(false);
        }

        public static void ActivateAllModifiers()
        {
            foreach (var modifier in AllModifiers)
            {
                modifier.gameObject.SetActive(true);
            }
        }

        public static void DeactivateAllModifiers()
        {
            foreach (var modifier in AllModifiers)
            {
                modifier.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // Removes the destroyed instance so later passes don't touch it.
            AllModifiers.Remove(this);
        }
    }
}
