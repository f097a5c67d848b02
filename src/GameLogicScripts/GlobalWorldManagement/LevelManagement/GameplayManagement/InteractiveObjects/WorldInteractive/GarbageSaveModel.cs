using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
	/// <summary>
	/// Данные объекта мусора в игровом мире
	/// </summary>
	public class GarbageSaveModel
	{
		#region Params
		/// <summary>
		/// Same keys as the other save models; the constructor and serializer must agree on them.
		/// </summary>
		public string PrefabName;
		public Vector3 Position;
		public Vector3 Rotation;
		#endregion

		/// <summary>
		/// Конструктор, если нужны только данные для записи в сейв
		/// </summary>
		public GarbageSaveModel(JSONObject data = null)
		{
			// Without data the fields stay default and the caller fills them in.
			if (data != null)
			{
				PrefabName = data.GetStringField("prefab_name");
				Position = data.GetVector3Field("position");
				Rotation = data.GetVector3Field("rotation");
			}
		}

		public JSONObject GetSerializedJson()
		{
			JSONObject json = new JSONObject();
			json.AddField("prefab_name", PrefabName);
			json.AddVector3(Position, "position");
			json.AddVector3(Rotation, "rotation");
			return json;
		}
	}
}
