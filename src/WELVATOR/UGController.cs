using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AsyncClient;
using AsyncClient.DataTypes.Enums;
using AsyncClient.DataTypes.Full;
using AsyncClient.SearchSystem;
using orui_classic.Installation;
using WELVATOR.ServiceClasses;
using WELVATOR.SystemOperations;
using WELVATOR.UserControls;

namespace WELVATOR
{
    /// <summary>
    /// The publisher: hands commands to every registered container, passes the user interface's
    /// requests to the engine client and its answers back as events and commands.
    /// </summary>
    public class UGController
    {
        private readonly MainFrame mMainForm;
        private readonly EngineClient mClient;
        private readonly List<UGContainer> mContainers = new List<UGContainer>();
        // the shown status of each priority; the highest one set is shown
        private readonly UGStatusInfo[] mStatus = new UGStatusInfo[5];
        private string mRecoverDir;
        private List<string> mSilentFiles = new List<string>();
        private int mSilentFileIndex;

        public readonly ProductInfo Inst = new ProductInfo();
        public bool is_silent_mode;
        public bool is_silent_recovering;

        public event NodeGotDelegate NodeGot { add { mClient.NodeGot += value; } remove { mClient.NodeGot -= value; } }
        public event NodeGotDelegate TreeRootGot { add { mClient.TreeRootGot += value; } remove { mClient.TreeRootGot -= value; } }
        public event CountGotDelegate SubCntGot { add { mClient.SubCntGot += value; } remove { mClient.SubCntGot -= value; } }
        public event CountGotDelegate ItemsCntGot { add { mClient.ItemsCntGot += value; } remove { mClient.ItemsCntGot -= value; } }
        public event ItemGotDelegate ItemGot { add { mClient.ItemGot += value; } remove { mClient.ItemGot -= value; } }
        public event ItemGotDelegate SearchItemGot { add { mClient.SearchItemGot += value; } remove { mClient.SearchItemGot -= value; } }
        public event ObjGotDelegate ReadedItems { add { mClient.ReadedItems += value; } remove { mClient.ReadedItems -= value; } }
        public event HierarchyGotDelegate AfterGetHierarchy { add { mClient.AfterGetHierarchy += value; } remove { mClient.AfterGetHierarchy -= value; } }
        public event SearchStartedDelegate StartedSearch { add { mClient.StartedSearch += value; } remove { mClient.StartedSearch -= value; } }
        public event IndexChangedDelegate ChangedIndex { add { mClient.ChangedIndex += value; } remove { mClient.ChangedIndex -= value; } }
        public event EmptyQueryDelegate RecoverFinished { add { mClient.RecoverFinished += value; } remove { mClient.RecoverFinished -= value; } }
        public event CancelFinishedDelegate CancelFinished { add { mClient.CancelFinished += value; } remove { mClient.CancelFinished -= value; } }
        public event EmptyQueryDelegate SilentNdrGot;

        /// <summary>
        /// Registers the containers (SetPublisher) and gives them the program's icons.
        /// </summary>
        public UGController(MainFrame mainForm, EngineClient client, ImageList icons, params UGContainer[] containers)
        {
            mMainForm = mainForm;
            mClient = client;
            mClient.NotifyGot += OnNotifyGot;
            mClient.DataGot += OnDataGot;
            mClient.SearchItemGot += item =>
            {
                Notify(UGCommand.GotSearchItem, item);
                return QueryState.qsOk;
            };
            mClient.ChangedIndex += (left, total, indexed, text) =>
            {
                Notify(UGCommand.SetIndexedMessage, indexed < total ? text : null);
                return QueryState.qsOk;
            };
            mClient.SearchEnded += () =>
            {
                Notify(UGCommand.SearchFinished, null);
                return QueryState.qsOk;
            };
            mContainers.AddRange(containers);
            Notify(UGCommand.SetPublisher, this);
            Notify(UGCommand.SetImageList, icons);
            // after the containers: the tree marks the recovered or canceled files before the next
            // one opens or the batch ends
            mClient.RecoverFinished += OnRecoverFinished;
            mClient.CancelFinished += OnCancelFinished;
        }

        public void Notify(UGCommand command, object obj)
        {
            foreach (UGContainer container in mContainers)
            {
                container.Notification(command, obj);
            }
            mMainForm.Notification(command, obj);
        }

        public MainFrame GetMainForm()
        {
            return mMainForm;
        }

        public void OpenFile(string path)
        {
            CloseFile();
            SetStatus(StatusMessagePriority.MP_PARSE, string.Format(UGStrings.OpeningText, path), -1, 0);
            mClient.Open(path);
        }

        public void CloseFile()
        {
            mClient.Close();
            Notify(UGCommand.ClearCtrl, null);
            Notify(UGCommand.ClearSearchPane, null);
            Notify(UGCommand.NoItemsForPreview, null);
            Array.Clear(mStatus, 0, mStatus.Length);
            SetStatus(StatusMessagePriority.MP_NORMAL, "", -1, -1);
        }

        public void CancelOpen()
        {
            mClient.Cancel();
        }

        /// <summary>
        /// Writes what is marked in the tree and list into dir.
        /// </summary>
        public void RecoverChecked(string dir)
        {
            var ids = new List<ObjId>();
            Notify(UGCommand.GetCheckedElementsForRecover, ids);
            if (ids.Count == 0)
            {
                SetStatus(StatusMessagePriority.MP_RECOVER, UGStrings.NothingMarkedText, -1, 0);
                return;
            }
            mRecoverDir = dir;
            mClient.Recover(ids, dir);
        }

        /// <summary>
        /// Silent mode: lists the files as tree rows, then opens and recovers them whole into dir
        /// one after another; is_silent_recovering turns false after the last.
        /// </summary>
        public void RecoverSilent(IEnumerable<string> files, string dir)
        {
            mSilentFiles = new List<string>(files);
            mRecoverDir = dir;
            is_silent_mode = true;
            is_silent_recovering = true;
            Notify(UGCommand.SetSilentStatus, true);
            mSilentFileIndex = 0;
            OpenNextSilentFile();
        }

        /// <summary>
        /// Opens the next file once the window has done what it was given so far: the tree marks
        /// the row of the last file before the next file's root moves it on.
        /// </summary>
        private void OpenNextSilentFile()
        {
            if (mMainForm.InvokeRequired)
            {
                mMainForm.BeginInvoke(new MethodInvoker(OpenNextSilentFile));
            }
            else if (mSilentFileIndex < mSilentFiles.Count)
            {
                string path = mSilentFiles[mSilentFileIndex++];
                SetStatus(StatusMessagePriority.MP_PARSE, string.Format(UGStrings.OpeningText, path), -1, 0);
                mClient.Open(path);
            }
        }

        private QueryState OnRecoverFinished()
        {
            SetStatus(StatusMessagePriority.MP_RECOVER, string.Format(UGStrings.RecoveredMask, mClient.RecoveredCount, mRecoverDir), -1, 0);
            if (is_silent_mode)
            {
                OpenNextSilentFile();
            }
            return QueryState.qsOk;
        }

        /// <summary>
        /// Silent mode: Cancel ends the batch, once the tree has marked the files left as canceled.
        /// </summary>
        private void OnCancelFinished(bool stopParse, bool stopRecover)
        {
            if (is_silent_mode)
            {
                mMainForm.BeginInvoke(new MethodInvoker(() =>
                {
                    mSilentFileIndex = mSilentFiles.Count;
                    is_silent_recovering = false;
                }));
            }
        }

        private void OnNotifyGot(Notify notify)
        {
            if (is_silent_mode)
            {
                if (notify.Code == NotifyCode.Hide)
                {
                    RecoverChecked(mRecoverDir);
                }
                else if (notify.Code == NotifyCode.NDRRequestCompleted)
                {
                    SilentNdrGot?.Invoke();
                    OpenNextSilentFile();
                }
                return;
            }
            SetStatus(StatusMessagePriority.MP_PARSE, "", -1, -1);
            Notify(UGCommand.DspchNotifyGot, notify);
            if (notify.Code == NotifyCode.Hide)
            {
                Notify(UGCommand.EnableTreeCheckBoxes, true);
            }
        }

        /// <summary>
        /// A preview came: it is shown, and for a folder the list shows its items or its "no
        /// items" panel.
        /// </summary>
        private void OnDataGot(ObjId id, string text, int itemsCount)
        {
            Notify(UGCommand.ValidatePreview, text);
            if (itemsCount == 0)
            {
                Notify(UGCommand.NoItemsForPreview, null);
            }
            else if (itemsCount > 0)
            {
                Notify(UGCommand.GotItemsForPreview, itemsCount);
            }
        }

        /// <summary>
        /// Sets the status of a priority: range -1 clears it, -4 steps its progress, above 0 shows
        /// value of range as progress.
        /// </summary>
        public void SetStatus(StatusMessagePriority priority, string text, int value, int range)
        {
            UGStatusInfo shown;
            lock (mStatus)
            {
                UGStatusInfo info = mStatus[(int)priority];
                if (range == -1)
                {
                    info = null;
                }
                else if (range == -4)
                {
                    if (info != null && info.ProgressValue < info.ProgressRange)
                        info.ProgressValue++;
                }
                else
                {
                    info = new UGStatusInfo { Priority = priority, Text = text, ProgressValue = value, ProgressRange = range };
                }
                mStatus[(int)priority] = info;
                int top = Array.FindLastIndex(mStatus, s => s != null);
                shown = top < 0 ? new UGStatusInfo { Text = "" } : mStatus[top];
            }
            // outside the lock: the window's thread may wait for it
            mMainForm.ShowStatus(shown);
        }

        public void Log(LogType type, string message)
        {
            Console.Error.WriteLine("{0}: {1}", type, message);
        }

        public void SetFilter(ulong id)
        {
            // The engine answers every request in turn, so it needs no current node to put first.
        }

        public void GetDataNode(ObjId id)
        {
            mClient.GetDataNode(id);
        }

        public void GetDataItem(ObjId id)
        {
            mClient.GetDataItem(id);
        }

        public void GetItemsCnt(ObjId id)
        {
            mClient.GetItemsCnt(id);
        }

        public void GetSubCnt(ObjId id)
        {
            mClient.GetSubCnt(id);
        }

        public void GetItems(ObjId id)
        {
            mClient.GetItems(id);
        }

        public void GetItemsFirstPage(ObjId id)
        {
            mClient.GetItems(id);
        }

        public void GetSubLayer(ObjId id)
        {
            mClient.GetSubLayer(id);
        }

        public void StartSearch()
        {
            mClient.StartSearch();
        }

        public void EndSearch()
        {
            mClient.EndSearch();
        }

        public void GetSearchItem(ObjectInfo hit)
        {
            mClient.GetSearchItem(hit);
        }

        public List<string> GetSilentFiles()
        {
            return mSilentFiles;
        }

        public string GetProductName()
        {
            return Application.ProductName;
        }

        /// <summary>
        /// A question with Yes and No.
        /// </summary>
        public Form ConstructYesNoForm(string text, GuiCommand yesCommand, GuiCommand noCommand)
        {
            var form = new Form { FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new Size(360, 110), StartPosition = FormStartPosition.CenterParent, MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = false };
            form.Controls.Add(new Label { Text = text, Location = new Point(12, 12), Size = new Size(336, 50) });
            var bYes = new Button { Text = "&Yes", DialogResult = DialogResult.Yes, Location = new Point(192, 75) };
            var bNo = new Button { Text = "&No", DialogResult = DialogResult.No, Location = new Point(273, 75) };
            form.Controls.Add(bYes);
            form.Controls.Add(bNo);
            form.AcceptButton = bYes;
            form.CancelButton = bNo;
            return form;
        }

        /// <summary>
        /// Shows the form as a dialog: 0 when the user agreed, 1 when not.
        /// </summary>
        public int ShowForm(Form form, Form owner, string caption, Icon icon, bool showIcon, bool modal)
        {
            form.Text = caption;
            form.Icon = icon;
            form.ShowIcon = showIcon;
            DialogResult result = form.ShowDialog(owner ?? mMainForm);
            form.Dispose();
            return result == DialogResult.Yes || result == DialogResult.OK ? 0 : 1;
        }
    }
}
