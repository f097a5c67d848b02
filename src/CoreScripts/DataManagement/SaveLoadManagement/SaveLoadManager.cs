/*
 * Drives game saving from event-bus messages. It owns one saver for shared components and one for
 * location components, and each save pass runs both and then the hard currency's save. A
 * "SaveGameSync" message writes all three synchronously. "EnableAutoSave" starts a coroutine that
 * queues background saves repeatedly, and "DisableAutoSave" stops it and drops pending background
 * saves. Initialize must run before any message arrives, since the handlers use the savers it
 * creates.
 */
using System.Collections;
using EventBusController = CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using UnityEngine;

namespace CoreScripts.DataManagement.SaveLoadManagement
{
    public class SaveLoadManager : MonoBehaviour, EventBusController.ISubscriber
    {
        public CommonGameComponentSaver CommonComponentSaver { get; private set; }
        public GameLocationComponentSaver SceneComponentSaver { get; private set; }

        public static SaveLoadManager Instance { get; private set; }

        public void Initialize()
        {
            CommonComponentSaver = new CommonGameComponentSaver();
            SceneComponentSaver = new GameLocationComponentSaver();
            EventBusController.EventBus.Instance.Subscribe(EventBusController.Topic.SaveGame, this);
            Instance = this;
        }
        
        public void ReceiveMessage(EventBusController.BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == EventBusController.Topic.SaveGame)
            {
                // Messages with any other name under this topic are ignored.
                if (baseMessage.MessageName == "SaveGameSync")
                {
                    SaveSync();
                }
                else if (baseMessage.MessageName == "EnableAutoSave")
                {
                    StartAutoSaveCoroutine();
                }
                else if (baseMessage.MessageName == "DisableAutoSave")
                {
                    StopAutoSaveCoroutine();
                }
            }
        }

        private void SaveGame()
        {
            CommonComponentSaver.SaveAllComponents();
            SceneComponentSaver.SaveAllComponents();
            HardCurrency.Instance.SaveData();
        }
        
        private void SaveSync()
        {
            CommonComponentSaver.SaveAllComponents(true);
            SceneComponentSaver.SaveAllComponents(true);
            HardCurrency.Instance.SaveData(true);
        }

        private Coroutine _saveCoroutine;
        private void StartAutoSaveCoroutine(float period = 30.0f)
        {
            // Stopping first keeps at most one auto-save loop running, and it also cancels
            // background saves still queued from the earlier loop.
            StopAutoSaveCoroutine();
            _saveCoroutine = StartCoroutine(AutoSaveCoroutine(period));
        }

        private void StopAutoSaveCoroutine()
        {
            if (_saveCoroutine != null)
            {
                StopCoroutine(_saveCoroutine);
                _saveCoroutine = null;
            }
            // Queued background saves are dropped, but a save already encrypting can still be
            // written.
            CommonComponentSaver.CancelAsyncSave();
            SceneComponentSaver.CancelAsyncSave();
        }

        private IEnumerator AutoSaveCoroutine(float period)
        {
            // The first save runs as soon as the coroutine starts. With the default period of 30
            // seconds, the next ones follow at 30, 60 and so on seconds.
            while (true)
            {
                SaveGame();
                yield return new WaitForSeconds(period);
            }
        }
    }
}
