using System.Windows.Forms;

namespace WELVATOR.UserControls
{
    /// <summary>
    /// A message at the bottom of the search tab: the indexing text while the engine indexes.
    /// </summary>
    public class UGMessageControl : UGContainer
    {
        private readonly Label lMessage = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };

        public UGMessageControl()
        {
            mContainerName = "UGMessageControl";
            Controls.Add(lMessage);
        }

        public override void Notification(UGCommand command, object obj)
        {
            if (command != UGCommand.SetIndexedMessage)
            {
                base.Notification(command, obj);
                return;
            }
            MethodInvoker mi = delegate
            {
                lMessage.Text = (string)obj;
                if (obj != null && !Visible)
                {
                    Visible = true;
                    // Mono does not show a control hidden before its window was made: a new
                    // window shows it
                    RecreateHandle();
                }
                Visible = obj != null;
                BringToFront();
            };
            if (InvokeRequired)
                Invoke(mi);
            else
                mi();
        }
    }
}
