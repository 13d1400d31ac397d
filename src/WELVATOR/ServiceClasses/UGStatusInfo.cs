/*
 * Carries one status message: its text, priority and optional progress values.
 */
namespace WELVATOR.ServiceClasses
{
    public class UGStatusInfo
    {
        // priority
        public StatusMessagePriority Priority;
        // status
        public string Text;

        // progress
        public int ProgressValue = -1;
        /// <summary>
        /// Both progress fields default to -1 until a caller sets them.
        /// </summary>
        public int ProgressRange = -1;
    }
}
