namespace CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions
{
    public static class BitmaskHelper
    {
        /// <summary>
        /// True when any bit of flag is set in mask.
        /// </summary>
        public static bool IsSet(int mask, int flag)
        {
            return (mask & flag) != 0;
        }
    }
}
