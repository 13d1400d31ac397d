using System.Drawing;
using System.Windows.Forms;
using WELVATOR.SystemOperations;

namespace WELVATOR.UserControls
{
    /// <summary>
    /// Base of the controls that the controller (the publisher) sends its commands to.
    /// </summary>
    public class UGContainer : UserControl
    {
        public delegate void EmptyDel();
        public delegate void LogDelegate(LogType type, string message);

        protected UGController mPublisher;
        protected string mContainerName = "";
        protected bool m_silent_mode;

        public UGController GetPublisher()
        {
            return mPublisher;
        }

        /// <summary>
        /// Subscribes to the publisher's events once it is set.
        /// </summary>
        protected virtual void InitDelegates()
        {
        }

        protected virtual void DoSilentStatusPreparations()
        {
        }

        public virtual void Notification(UGCommand command, object obj)
        {
            switch (command)
            {
                case UGCommand.SetPublisher:
                    mPublisher = (UGController)obj;
                    InitDelegates();
                    break;
                case UGCommand.HideCtrl:
                    if ((string)obj == mContainerName)
                        HideAll();
                    break;
                case UGCommand.ShowCtrl:
                    if ((string)obj == mContainerName)
                        ShowAll();
                    break;
                case UGCommand.SetSilentStatus:
                    m_silent_mode = (bool)obj;
                    DoSilentStatusPreparations();
                    break;
            }
        }

        /// <summary>
        /// The container fills its parent.
        /// </summary>
        protected void ControlFiller()
        {
            Dock = DockStyle.Fill;
        }

        protected void HideAll()
        {
            Visible = false;
        }

        protected void ShowAll()
        {
            Visible = true;
        }

        protected Image CreateTransparentIcon()
        {
            return new Bitmap(16, 16);
        }
    }
}
