/*
 * Constant texts for the plug-in's menu item, dialog labels, buttons and empty-selection message.
 */
namespace SPT.Localization
{
    /// <summary>
    /// The texts that the plug-in shows.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// The tests find the plug-in's menu item by this text and expect the dialog title to equal
        /// it.
        /// </summary>
        public const string ReassignActivities = "Reassign Activities";
        public const string From = "From:";
        public const string To = "To:";
        public const string Cancel = "Cancel";
        public const string Reassign = "Reassign";
        public const string Progress = "Progress";
        public const string ThereIsNoActivitySelected = "There is no activity selected.";
    }
}
