// Stand-in for the icon library TAFactory.IconPack, which asks the Windows shell for the icon
// associated with a file or folder. This platform has no shell associations, so there is no
// associated icon: both answer null, which their callers take as "none".
using System.Drawing;

namespace TAFactory.IconPack
{
    public enum IconFlags
    {
        Icon = 0x100
    }

    public static class IconHelper
    {
        public static Icon GetAssociatedFileIcon(string fileName, IconFlags flags, bool checkDisk)
        {
            return null;
        }

        public static Icon GetAssociatedFolderIcon(string folderName, IconFlags flags)
        {
            return null;
        }
    }
}
