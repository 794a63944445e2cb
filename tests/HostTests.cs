/*
 * Drives the add-in through the shared Host the way a user would: File > New, OpenDocument,
 * toolbar clicks and the About and User Guide buttons. The tests check the Window menu entry, the
 * dockable window's visibility, and the toolbar button's checked state and face image. A face is
 * compared through its top-left pixel against the PNG shipped for that colour. Because the window
 * and the add-in are shared, a test that hides the panel ends with it shown again.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EGISGatewayAddIn.Tests
{
    /// <summary>
    /// The add-in as the ArcMap stand-in loads it: startup, document events, the toolbar's buttons.
    /// </summary>
    [Collection("host")]
    public class HostTests
    {
        private readonly Host m_Host;

        public HostTests(Host host)
        {
            m_Host = host;
        }

        private ToolStripItem[] WindowMenuEntries
        {
            get { return m_Host.Menu("Window").DropDownItems.Find(ThisAddIn.IDs.cmd_Show_EGIS_Gateway, false); }
        }

        private static Color Face(string colour)
        {
            // The top-left pixel of the shipped PNG stands for the colour of that face.
            using (Bitmap face = new Bitmap(Path.Combine(GenUtil.GetProgramPath(), "Images", "cmd_Show_EGIS_Gateway_" + colour + ".png")))
                return face.GetPixel(0, 0);
        }

        [Fact]
        public void AddInHoldsTheHostAsItsHook()
        {
            Assert.NotNull(Internal.AddInStartupObject.GetThis());
            Assert.Same(m_Host.Window, ArcMap.Application);
            Assert.Same(m_Host.Window, ArcMap.DockableWindowManager);
        }

        [Fact]
        public void NewDocumentPutsOneColouredWindowMenuEntryAndShowsThePanel()
        {
            m_Host.DockWindow.Show(false);
            // The New menu item raises NewDocument, and any message box the add-in shows in
            // response is closed.
            Boxes.Close(() => m_Host.Menu("File").DropDownItems[0].PerformClick());

            ToolStripItem entry = Assert.Single(WindowMenuEntries);
            Assert.Equal(Face("color"), ((Bitmap)entry.Image).GetPixel(0, 0));
            Assert.True(m_Host.DockWindow.IsVisible());
        }

        [Fact]
        public void OpenDocumentKeepsOneEntryAndThePanelAsItWas()
        {
            m_Host.DockWindow.Show(false);
            // With the menu cleared and two documents opened, exactly one entry afterwards means
            // that opening adds the entry back without adding a duplicate.
            m_Host.Menu("Window").DropDownItems.Clear();
            m_Host.Window.OpenDocument("/maps/Old.mxd");
            m_Host.Window.OpenDocument("/maps/Plan.mxd");

            Assert.Single(WindowMenuEntries);
            Assert.False(m_Host.DockWindow.IsVisible());
            Assert.Equal("Plan.mxd - ArcMap", m_Host.Window.Text);
            m_Host.DockWindow.Show(true);
        }

        [Fact]
        public void ToolbarButtonShowsAndHidesThePanelWithItsStateAndFace()
        {
            ToolStripButton button = (ToolStripButton)m_Host.ToolbarItem(ThisAddIn.IDs.cmd_Show_EGIS_Gateway);
            m_Host.DockWindow.Show(true);

            button.PerformClick();
            // The host copies Checked and Enabled onto the toolbar item only on its timer tick, so
            // Update must run before asserting.
            m_Host.Update();
            Assert.False(m_Host.DockWindow.IsVisible());
            Assert.False(button.Checked);
            Assert.Equal(Face("grey"), ((Bitmap)button.Image).GetPixel(0, 0));

            button.PerformClick();
            m_Host.Update();
            Assert.True(m_Host.DockWindow.IsVisible());
            Assert.True(button.Checked);
            Assert.Equal(Face("color"), ((Bitmap)button.Image).GetPixel(0, 0));
        }

        [Fact]
        public void AboutShowsTheVersionAndTheBuildDate()
        {
            m_Host.ToolbarItem(ThisAddIn.IDs.cmd_About).PerformClick();

            using (aboutForm about = Application.OpenForms.OfType<aboutForm>().Single())
            {
                Assert.Equal("Version: 4.0.0.3", about.Controls["lblVersion"].Text);
                // The expected date is the last write time of the add-in assembly's file, in the
                // short date format.
                string built = File.GetLastWriteTime(typeof(aboutForm).Assembly.Location).ToShortDateString();
                Assert.Equal("Release Date: " + built, about.Controls["lblReleaseDate"].Text);
            }
        }

        [Fact]
        public void UserGuideIsShippedAndAFailedOpenIsReported()
        {
            Assert.True(File.Exists(Path.Combine(GenUtil.AssemblyDirectory, "doc", "EGIS Gateway User Guide.pdf")));

            // Mono has no viewer to hand a document to, so here the start fails.
            string box = Assert.Single(Boxes.Close(() => m_Host.ToolbarItem(ThisAddIn.IDs.cmd_User_Guide).PerformClick()));
            // Boxes records "caption: text", so this checks both the caption and that the text
            // starts with "Oops".
            Assert.StartsWith("An unexpected error has occurred in EGIS Gateway.: Oops", box);
        }
    }
}
