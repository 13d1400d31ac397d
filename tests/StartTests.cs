using WELVATOR;
using WELVATOR.UserControls;
using Xunit;

namespace orui_classic.Tests
{
    public class StartTests
    {
        [Fact]
        public void ControlsHoldTheControllerAndTheImageLists()
        {
            using (MainFrame frame = UGTestHelper.StartFrame())
            {
                UGController controller = frame.GetTreeView().GetPublisher();
                Assert.NotNull(controller);
                Assert.Same(frame, controller.GetMainForm());
                Assert.Same(controller, frame.GetSearchControl().GetPublisher());
                Assert.Same(controller, frame.GetSearchControl().GetHtmlCtrl().GetPublisher());
                Assert.Same(controller, ((UGContainer)frame.GetList().Parent).GetPublisher());
                Assert.Same(frame.GetTreeView(), Assert.Single(frame.GetTabPage(0).Controls));
                Assert.Equal(3, frame.GetTreeView().GetTree().StateImageList.Images.Count);
                // 2 status icons, 7 program icons and the transparent one
                Assert.Equal(10, frame.GetTreeView().GetTree().ImageList.Images.Count);
                // 2 sort icons and the program's 7
                Assert.Equal(9, frame.GetList().SmallImageList.Images.Count);
            }
        }
    }
}
