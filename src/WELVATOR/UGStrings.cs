namespace WELVATOR
{
    /// <summary>
    /// Texts that the controls show.
    /// </summary>
    public static class UGStrings
    {
        public const string ProcessingText = "Processing...";
        public const string NdrText = "No data found";
        public const string NodeCanceledText = "Canceled";
        public const string StGetItemsText = "Getting items...";
        public const string EntireDbText = "Entire database";
        public const string SearchMatchesMask = "Matches {0} to {1} of {2}";
        public const string FoundMatchesMask = "Found {0} matches";
        public const string bStartSearchText = "Start Sear&ch";
        public const string bStopSearchText = "Sto&p";
        public const string bStartNewSearchText = "Start New Sear&ch";
        public const string IndexingInProgress = "The messages are still being indexed, so a search now is slow. Search anyway?";
        public const string InvalidDateFormatText = "Enter both dates of the range as dd.MM.yyyy.";
        public const string SortByMatch = "By match";
        public const string SortByDate = "By date";
        public const string SortAscHint = "Sort ascending";
        public const string SortDescHint = "Sort descending";
        public const string OpeningText = "Opening {0}...";
        public const string MarkedMask = "Marked: {0} folders, {1} items";
        public const string RecoveredMask = "{0} messages written to {1}";
        public const string SilentRecoveredMask = "Recovered {0} of {1} files";
        public const string NothingMarkedText = "Nothing is marked; nothing was written";
    }
}
