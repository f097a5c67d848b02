using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    //поверхность которая может быть реставрирована, в нее же входит и TileSurfaceBaker если требуется который будет автоматом обрабатыватьвыравнивание квадов превращая их в тайлы при размещении определенных поверхностей
    public class InteractiveSurface : MonoBehaviour, IBaseWorldInteractiveObject
    {
        //название этой стены если есть
        public BuildingPart BuildingPart;

        //текущее положение состояния поверхности - при реставрации меняется
        public SurfaceState CurrentSurfaceState;

        //время на реставрирование данной стены полностью
        public float InteractTime = 1f;

        //максимум времени - будет применяться в стенах
        public float MaxInteractTime = 5f;

        //тип взаимодействия для данного объекта
        public int CurrentInteractionType { get; set; }

        //примененный предмет ранее для данной поверхности - может отличаться от текущего состояния
        public ItemBase AppliedItem = ItemBase.ItemBaseNull;

        //меш фильтр для данного куска - может быть комбинированным из-за замен
        public MeshFilter MeshFilter { get; private set; }

        //компонент для работы тайлов
        public TileSurfaceBaker TileSurfaceBaker { get; private set; }

        //ссылка на комнату в которой находится эта поверхность
        public RoomController ParentRoom { get; private set; }

        //управление состоянием - того что можно делать с объектом
        public int InteractiveType
        {
            get
            {
                switch (CurrentSurfaceState)
                {
                    case SurfaceState.Brick:
                        return InteractionTypes.Putty;
                    case SurfaceState.WithHoles:
                        return InteractionTypes.Paint | InteractionTypes.StickWallpaper | InteractionTypes.Tiles | InteractionTypes.Putty;
                    case SurfaceState.Putty:
                    case SurfaceState.Wallpaper:
                    case SurfaceState.Paint:
                    case SurfaceState.Tile:
                    case SurfaceState.Laminat:
                    case SurfaceState.Carpet:
                        return InteractionTypes.Paint | InteractionTypes.StickWallpaper | InteractionTypes.Tiles;
                    default:
                        // Unlisted states fall back to the raw value 1 rather than a named
                        // interaction flag.
                        return 1;
                }
            }
        }

        //текущая ссылка на рендерер
        private MeshRenderer _renderer;
        //таймер для взаимодействия со стеной
        private float _timer;
        //рассчитанное время на взаимодействие
        private float _calculatedInteractTime;
        
        //текущий коэффициент - зависит от инструмента
        private float _toolCoefficient = 1f;
        
        //текущий цвет данной поверхности для применения операций - краска и тд
        private Color _targetColor;
        //исходный цвет для применения операций - краска и тд
        private Color _sourceColor = Color.cyan;
        
        //список дырок
        private List<BrickHoleInteractive> _holes;
        //вещь которой мы взаимодействуем сейчас
        private ItemBase _toolItem;
        //вещь которая была применена до примерения ВитхХоллес, по умолчанию должен быть locallayer - подложка белой коробки и бежевого цвета - того что видно как ограждение для текущей поверхности внутри комнаты
        private ItemBase _beforeWithHolesItem;
        //идет ли сейчас взаимодействие с данной поверхностью
        private bool _isInteractNow;

        //модель данных что нужно сохранить для загрузки игрока
        private InteractiveSurfaceSaveModel _saveModel;


        /// <summary>
        /// The renderer is cached here because InitializeMainData reads its material colour, so
        /// Awake must run before Initialize or RestoreFromSaveModel.
        /// </summary>
        private void Awake()
        {
            _renderer = GetComponent<MeshRenderer>();
        }

        //MUST BE CALLED BY INIT #do not delete
        public void Initialize()
        {
            InitializeMainData();
        }

        //узнать подсказку для данного стейта/объекта
        public string GetHint(int interactionType)
        {
            switch (CurrentSurfaceState)
            {
                case SurfaceState.Brick:
                    return "ui-hint_to_putty";
                case SurfaceState.WithHoles:
                    if (BitmaskHelper.IsSet(interactionType, InteractionTypes.Paint))
                        return "ui-hint_to_paint";
                    else if (BitmaskHelper.IsSet(interactionType, InteractionTypes.StickWallpaper))
                        return "ui-hint_to_stick_wallpaper";
                    else if (BitmaskHelper.IsSet(interactionType, InteractionTypes.Tiles))
                        return "ui-hint_put_the_tiles";
                    else if (BitmaskHelper.IsSet(interactionType, InteractionTypes.Putty))
                        return "ui-hint_to_putty";
                    else
                        return string.Empty;
                case SurfaceState.Putty:
                case SurfaceState.Wallpaper:
                case SurfaceState.Paint:
                case SurfaceState.Tile:
                case SurfaceState.Laminat:
                case SurfaceState.Carpet:
                    if (BitmaskHelper.IsSet(interactionType, InteractionTypes.Paint))
                        return "ui-hint_to_paint";
                    else if (BitmaskHelper.IsSet(interactionType, InteractionTypes.StickWallpaper))
                        return "ui-hint_to_stick_wallpaper";
                    else if (BitmaskHelper.IsSet(interactionType, InteractionTypes.Tiles))
                        return "ui-hint_put_the_tiles";
                    else
                        return string.Empty;
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Paint time scales with surface area and is clamped to 0.1 to MaxInteractTime; for
        /// example InteractTime 1 on a 3.2 area gives 3.2 seconds, and a 9 area gives 5. Paint
        /// requires TileSurfaceBaker to be present.
        /// </summary>
        public void StartInteract(float coefficient = 1f, int interactionType = 0, ItemBase data = null)
        {
            _isInteractNow = true;

            if (BitmaskHelper.IsSet(interactionType, InteractionTypes.Paint))
                _calculatedInteractTime = Mathf.Clamp(InteractTime * TileSurfaceBaker.GetGrid().GetSurfaceArea(), 0.1f, MaxInteractTime);
            else if (BitmaskHelper.IsSet(interactionType, InteractionTypes.Tiles))
                _calculatedInteractTime = 3.5f;
            else
                _calculatedInteractTime = InteractTime;


            _timer = _calculatedInteractTime;
            _toolCoefficient = coefficient;
            
            CurrentInteractionType = interactionType;
            
            if (data != null)
            {
                _toolItem = data;

                if (BitmaskHelper.IsSet(CurrentInteractionType, InteractionTypes.Paint))
                {
                    // The current colour is captured so CancelInteract can restore it and the
                    // blend has a starting point.
                    _sourceColor = _renderer.material.color;

                    if (_toolItem.SurfaceProperties.Initialized)
                        _targetColor = _toolItem.SurfaceProperties.Color;
                    else
                        Debug.LogError("You try apply item without surface proterties with name: " + _toolItem.Names[0]);
                }                    
            }
        }

        /// <summary>
        /// Only undoes a running interaction; cyan in _sourceColor means no source colour was
        /// captured, so the colour is left alone.
        /// </summary>
        public void CancelInteract()
        {
            if (_isInteractNow)
            {
                _isInteractNow = false;

                if (_sourceColor != Color.cyan)
                    _renderer.material.color = _sourceColor;
            }
        }

        /// <summary>
        /// The tool coefficient speeds up the countdown; with 5 seconds and coefficient 2, progress
        /// reaches 1 after 2.5 seconds. Percent can go above 1 on the final step because it is
        /// computed before the timer is clamped to zero.
        /// </summary>
        public float Interact(float deltaTime)
        {
            _timer -= deltaTime * _toolCoefficient;

            var percent = 1f - _timer / _calculatedInteractTime;
            
            if (_timer <= 0f)
            {
                _timer = 0f;
            }
            else
            {
                DoStaffWithTime(percent);      
            }

            return percent;
        }
        
        /// <summary>
        /// Applies the tool item with notification; _toolItem must have been set by StartInteract,
        /// since a null item here is not replaced by the brick default.
        /// </summary>
        public void FinishInteract()
        {
            _isInteractNow = false;

            SetState(_toolItem, true);

            _toolItem = null;            
        }

        //восстановление из файла - применяем ранее сохраненный предмет без оповещения
        public void RestoreFromSaveModel(InteractiveSurfaceSaveModel saveModel)
        {
            // Re-reads components and resets AppliedItem before applying, so a restore does not
            // depend on Initialize having been called.
            InitializeMainData();

            _saveModel = saveModel;
            
            // Restores silently so loading does not publish SurfaceChanged events.
            SetState(saveModel.AppliedItem, false);
        }

        //получить текущее состояние для файла
        public InteractiveSurfaceSaveModel GetSaveModel()
        {
            if (_saveModel == null) _saveModel = new InteractiveSurfaceSaveModel();
            
            // A holed state is not saved; the finish under the holes is stored instead, so holes
            // are never restored from a save.
            if (CurrentSurfaceState == SurfaceState.WithHoles)
                _saveModel.AppliedItem = _beforeWithHolesItem;
            else
                _saveModel.AppliedItem = AppliedItem;
            
            return _saveModel;
        }
        
        public void ManualDestroy()
        {
            
        }

        //первоначальное заполнение данных - задача и цель
        private void InitializeMainData()
        {
            // Resetting to the null item makes SetState treat the surface as bare brick until
            // something is applied.
            AppliedItem = ItemBase.ItemBaseNull;
            MeshFilter = GetComponent<MeshFilter>();
            TileSurfaceBaker = GetComponent<TileSurfaceBaker>();
            _sourceColor = _renderer.material.color;
        }

        //принудительная установка дырок - которые нужно раздавить, смена текстуры осуществляется единожды тольков данном случае
        public void SetWallHoles(List<BrickHoleInteractive> newHoles)
        {
            // The list is kept by reference and cleared later in ClearHoles, so the caller's list
            // is emptied too. An empty list leaves the state unchanged. A surface already holed
            // keeps its state and the finish under it, and takes the new holes as well.
            if (CurrentSurfaceState == SurfaceState.WithHoles)
            {
                _holes.AddRange(newHoles);
                return;
            }
            _holes = newHoles;

            if (_holes.Count > 0)
                SetState(ItemBasePool.Instance.GetItem("with_holes_wall"));
        }

        //смена состояния - меняет материал и совмещает в себе все нужные операции для применеия определенных вещей
        public void SetState(ItemBase item, bool notifyOnChanged = false)
        {
            // The null item stands for bare brick, so restoring an empty save shows brick.
            if (item == ItemBase.ItemBaseNull) item = ItemBasePool.Instance.GetItem("brick_wall");
            
            var newState = item.SurfaceProperties.SurfaceType;

            // This must run before AppliedItem is overwritten, otherwise the finish under the
            // holes is lost for saving.
            if (newState == SurfaceState.WithHoles)
                _beforeWithHolesItem = AppliedItem;
            // Leaving the holed state removes every hole from the wall, whatever the new state is.
            if (CurrentSurfaceState == SurfaceState.WithHoles)
                ClearHoles();
            
            CurrentSurfaceState = newState;
            AppliedItem = item;
            
            //если мат не задан - вырубаем процедуру
            if (!string.IsNullOrEmpty(AppliedItem.SurfaceProperties.Material))
            {
                _renderer.material = AssetResourcesManager.LoadMaterialFromReference(AppliedItem.SurfaceProperties.Material);
                _renderer.material.color = item.SurfaceProperties.Color;
                _sourceColor = item.SurfaceProperties.Color;
            }

            if (notifyOnChanged)
                EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "SurfaceChanged", this));
        }

        //задать ссылку на родителя
        public void SetParentRoom(RoomController parent)
        {
            ParentRoom = parent;
        }

        //проверка дырок - зашпаклеваны ли они
        public bool CheckHolesIsPuttied()
        {
            // Requires SetWallHoles to have been called first; an empty hole list counts as fully
            // puttied.
            foreach (var hole in _holes)
                if (!hole.InPuttyState) return false;
            
            return true;
        }

        //применить что либо ко времени процесса интеракции - происходит каждый апдейт внутри .Interact
        private void DoStaffWithTime(float percent)
        {
            if (BitmaskHelper.IsSet(CurrentInteractionType, InteractionTypes.Paint))
            {
                // Colour blends in live only when painting over an existing paint state; other
                // transitions change look only at the final SetState.
                if(_toolItem.SurfaceProperties.SurfaceType == SurfaceState.Paint)
                    if(CurrentSurfaceState == SurfaceState.Paint)
                        _renderer.material.color = Color.Lerp(_sourceColor, _targetColor, percent);
            }
        }
        
        //убрать все дырки - очистить полностью - их саму ссылку тоже
        private void ClearHoles()
        {
            foreach (var hole in _holes)
            {
                hole.RemoveFromWall();
            }
            
            _holes.Clear();
        }
    }

    //модель сохранения данных для поверхности
    public class InteractiveSurfaceSaveModel
    {
        public ItemBase AppliedItem;

        //так как мы можем получить у примененного предмета - название - его мы будем использовать для записи
        public InteractiveSurfaceSaveModel(JSONObject data = null)
        {
            // The item is looked up by the name saved under "current_item"; with no data the model
            // holds the null item, which SetState turns into brick.
            AppliedItem = (data == null) ? ItemBase.ItemBaseNull : ItemBasePool.Instance.GetItem(MyJsonHelper.GetStringField(data, "current_item", string.Empty));
        }

        //получить сейв джсон
        public JSONObject GetSerializedJson()
        {
            var data = new JSONObject();
            
            // Only the first name is written, so it must be the name ItemBasePool resolves on
            // load.
            data.AddField("current_item", AppliedItem.Names[0]);
            
            return data;
        }
    }
}
