using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;

namespace GameLogicScripts.GameDataManagement.TemplateSystem
{
    /// <summary>
    /// A work place as the data gives it: the location it is at, how the PDA shows it, its work
    /// quest and the money the player must have to take the work.
    /// </summary>
    public class WorkLocationTemplate
    {
        public string LocationName;
        public string IconName;
        public string LocalizedName;
        public string LocalizedDescription;
        public string WorkQuest;
        public int MoneyRequirement;

        public WorkLocationTemplate(JSONObject json)
        {
            LocationName = json.GetStringField("location");
            IconName = json.GetStringField("icon");
            LocalizedName = json.GetStringField("localized_name");
            LocalizedDescription = json.GetStringField("localized_description");
            WorkQuest = json.GetStringField("work_quest");
            MoneyRequirement = json.GetIntField("money_requirement");
        }
    }
}
