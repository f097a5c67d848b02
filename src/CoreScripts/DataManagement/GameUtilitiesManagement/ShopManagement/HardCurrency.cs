using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement
{
    /// <summary>
    /// The player's money. The balance is saved as the module "hard_currency"; with no save the
    /// game starts with the amount of the "HardCurrency" reference.
    /// </summary>
    public class HardCurrency
    {
        private const string SaveModuleName = "hard_currency";
        private const string SaveFilePassword = "SAVE_FILE_PASSWORD_PLACEHOLDER";

        public static HardCurrency Instance { get; private set; }

        private int _amount;

        public int Amount
        {
            get { return _amount; }
        }

        public void Initialize()
        {
            Instance = this;
            string savedData = FileReadWriteSaveHelper.Instance.ReadSync(SaveModuleName, SaveFilePassword);
            var json = new JSONObject(savedData != string.Empty
                ? savedData
                : ReferencesManager.Instance.GetReference(ReferencesNames.HardCurrency));
            _amount = (int) json["amount"].i;
        }

        /// <summary>
        /// Takes the price only when the balance covers it and says whether it did. With
        /// saveNow the new balance is written in the background straight away.
        /// </summary>
        public bool PayPrice(int price, bool saveNow = false)
        {
            if (price > _amount)
            {
                return false;
            }

            _amount -= price;
            if (saveNow)
            {
                SaveData();
            }

            return true;
        }

        /// <summary>
        /// Adds money the player earned and saves the new balance in the background.
        /// </summary>
        public void AddAmount(int amount)
        {
            _amount += amount;
            SaveData();
        }

        /// <summary>
        /// A synchronous save drops the queued background saves first, as the savers do, and no
        /// older background save is written after it.
        /// </summary>
        public void SaveData(bool sync = false)
        {
            var json = new JSONObject();
            json.AddField("amount", _amount);
            if (sync)
            {
                FileReadWriteSaveHelper.Instance.CancelAsyncWork(SaveModuleName);
                FileReadWriteSaveHelper.Instance.WriteSync(SaveModuleName, json.ToString(), SaveFilePassword);
            }
            else
            {
                FileReadWriteSaveHelper.Instance.StartSaveJob(SaveModuleName, json.ToString(), SaveFilePassword);
            }
        }
    }
}
