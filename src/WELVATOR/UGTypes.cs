using System;

namespace WELVATOR
{
    /// <summary>
    /// How the list checks a listed folder's items: as the folder (0, 1) or as remembered (2).
    /// </summary>
    public enum CheckedMode
    {
        UNCHECKED = 0,
        CHECKED = 1,
        REMEMBER = 2
    }

    // The tree's state-image indices
    public enum TreeStateIndex
    {
        notchecked = 0,
        confirmed = 1,
        partiallychecked = 2
    }

    public enum UGCheckBoxState
    {
        UG_UNCHECKED = 0,
        UG_CHECKED = 1,
        UG_PARTIAL = 2
    }

    public enum ProcessingNodeStatus
    {
        Processing,
        Ndr,
        Canceled
    }

    public class UGVisibilityEventArgs : EventArgs
    {
    }

    public static class UGStartup
    {
        // Set by Program.Main before any control exists
        public static bool IsSilentMode;
    }
}

namespace WELVATOR.SystemOperations
{
    public enum LogType
    {
        error,
        warning,
        info
    }
}
