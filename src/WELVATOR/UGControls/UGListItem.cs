using System.Windows.Forms;
using AsyncClient.DataTypes.Full;

namespace WELVATOR.UGControls
{
    public class UGListItem : ListViewItem
    {
        public ItemInfo item_info;
        // set while the list itself sets the check of a new item
        public bool m_internal_checked;
        // true while SetChecked changes a check; the window lets the list change it no other way
        public static bool m_setting_check;

        public UGListItem()
        {
        }

        public UGListItem(ItemInfo info)
        {
            item_info = info;
        }

        /// <summary>
        /// Checks the row and its item alike.
        /// </summary>
        public void SetChecked(bool isChecked)
        {
            m_setting_check = true;
            Checked = isChecked;
            m_setting_check = false;
            if (item_info != null)
            {
                item_info.Checked = isChecked;
            }
        }
    }
}
