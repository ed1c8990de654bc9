/*
 * Every text the work window shows, with plain English defaults; Settings.Language gives the
 * texts in use.
 */
using Sunny.UI;

namespace Obsalin
{
    /// <summary>
    /// Inherits BaseConfig&lt;ButtonTexts&gt;, and code such as ScrollAndNextPage reads its texts
    /// through BaseConfig&lt;ButtonTexts&gt;.Current; each initializer below is the default that a
    /// new instance starts with.
    /// </summary>
    public class ButtonTexts : BaseConfig<ButtonTexts>
    {
        public string Start { get; set; } = "Start";
        public string Stop { get; set; } = "Stop";
        public string Continue { get; set; } = "Continue";
        public string Starting { get; set; } = "Starting";
        public string ReadyToStart { get; set; } = "Ready to start";
        public string StopByUser { get; set; } = "Stopped by the user";
        public string Info { get; set; } = "Info";
        public string SelectListBeforeStart { get; set; } = "Select a list to save to before you start.";
        public string SessionNotCompleted { get; set; } = "The last run was not completed. Do you want to continue it?";
        public string AllFinished { get; set; } = "All finished";
        public string Completed { get; set; } = "Completed";
        public string Successfully { get; set; } = "Done";
        public string ExportCompleted { get; set; } = "Exported to";
        public string AreYouSureYouWantToContinue { get; set; } = "Are you sure you want to continue?";
        public string SetupBrowserFail { get; set; } = "Browser setup failed";
        public string GetDetail { get; set; } = "Get detail";
        public string DuplicateData { get; set; } = "duplicate data";
        /// <summary>
        /// Used both when the no-result element is seen and when a pass reads no items; it is
        /// logged in both cases and also shown in a warning dialog in the first.
        /// </summary>
        public string NoResultStop { get; set; } = "No result found, stopped.";
        /// <summary>
        /// Logged when the list element carries its end marker, just before the list is read and
        /// detail fetching begins.
        /// </summary>
        public string ReachedLimitList { get; set; } = "Reached the end of the list";
        /// <summary>
        /// Passed to a format together with Session.ScrollKe when the per-page scroll cap is
        /// passed.
        /// </summary>
        public string ReachedLimitScroll { get; set; } = "Reached the scroll limit";
        /// <summary>
        /// Passed to a format together with Session.TargetLimit and the Data text when enough
        /// targets are gathered.
        /// </summary>
        public string ReachedLimitTarget { get; set; } = "Reached the target limit";
        /// <summary>
        /// Logged when a full page has no next-page link inside the pager; scrolling then goes on.
        /// </summary>
        public string LinkNextPageNotFound { get; set; } = "Link to the next page not found";
        /// <summary>
        /// Passed to a format together with Session.Page, after the page number has been raised,
        /// just before the link is used.
        /// </summary>
        public string GoToPage { get; set; } = "Go to page";
        public string Data { get; set; } = "data";
        public string Category { get; set; } = "Category";
        public string LimitResults { get; set; } = "Limit results";
        public string SaveToList { get; set; } = "Save to list";
        public string Options { get; set; } = "Options";
        public string IsDebug { get; set; } = "Debug";
        public string IsLoadImages { get; set; } = "Load images";
        public string ExportToExcel { get; set; } = "Export to Excel";
        public string OtherOptions { get; set; } = "Other options";
        public string Actions { get; set; } = "Actions";
        public string ClearCache { get; set; } = "Clear cache";
        public string Test { get; set; } = "Test";
        public string Process { get; set; } = "Process";
        public string Results { get; set; } = "Results";
        public string Logs { get; set; } = "Logs";
        public string Time { get; set; } = "Time";
        public string Tool { get; set; } = "Tool";
        public string Message { get; set; } = "Message";
        public string Name { get; set; } = "Name";
        public string Phone { get; set; } = "Phone";
        public string Address { get; set; } = "Address";
        public string City { get; set; } = "City";
        public string Search { get; set; } = "Search";
    }
}

namespace Obsalin.Shared
{
    public static class Settings
    {
        /// <summary>
        /// Reads ButtonTexts.Current on every access instead of holding its own copy, so it always
        /// gives whatever Current gives at that moment.
        /// </summary>
        public static ButtonTexts Language => ButtonTexts.Current;
    }
}
