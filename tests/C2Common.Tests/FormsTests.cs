/*
 * Exercises the Windows Forms helpers on a real display. Saved window state and extra settings are
 * stored under an id in a per-test folder and read back by a new form. Other tests check a helper
 * that hides a form for a using block and another that shows the wait cursor for one. An enum type
 * converter must show Description texts in a PropertyGrid and turn them back into values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside other test collections,
    /// since forms and the global cursor are shared by the whole process.
    /// </summary>
    [CollectionDefinition("Windows Forms", DisableParallelization = true)]
    public class WindowsFormsCollection { }

    /// <summary>
    /// J15 Windows Forms helpers and J13's PropertyGrid converter, on a real display (Xvfb).
    /// </summary>
    [Collection("Windows Forms")]
    public class FormsTests
    {
        /// <summary>
        /// Keeps its settings in the test's own folder instead of the shared temp folder.
        /// </summary>
        class CTestWindowState : CPersistWindowState2
        {
            readonly string m_strFolder;

            public CTestWindowState(Form form, string strFolder) : base(form, "TestWindow")
            {
                m_strFolder = strFolder;
            }

            /// <summary>
            /// Redirects where the base class reads and writes its settings; both halves of the
            /// test must use the same folder.
            /// </summary>
            protected override string FolderName { get { return m_strFolder; } }
        }

        [Fact]
        public void WindowStateAndSettingsComeBackForTheSameId()
        {
            Rectangle bounds = new Rectangle(40, 50, 300, 200);
            using (TestFolder folder = new TestFolder())
            {
                using (Form form = new Form { StartPosition = FormStartPosition.Manual, Bounds = bounds })
                using (CTestWindowState state = new CTestWindowState(form, folder.Path))
                {
                    // OnWrite runs while the state is saved, so these values are stored along with
                    // the bounds.
                    state.OnWrite += (s, e) => { state.Write("count", 42); state.Write("name", "report"); };
                    form.Show();
                    // Closing the form is when the bounds and the OnWrite values are expected to
                    // be stored.
                    form.Close();
                }

                // A new form with default bounds; the same id "TestWindow" and the same folder
                // must bring back what was saved.
                using (Form form = new Form())
                using (CTestWindowState state = new CTestWindowState(form, folder.Path))
                {
                    int iCount = 0;
                    // OnRead runs while the state is loaded during Show, so iCount is set before
                    // the asserts below.
                    state.OnRead += (s, e) => iCount = state.ReadInt("count", 0);
                    form.Show();
                    Assert.Equal(bounds, form.Bounds);
                    Assert.Equal(42, iCount);
                    Assert.Equal("report", state.ReadString("name", ""));
                    // A missing key returns the given default.
                    Assert.True(state.ReadBool("missing", true));
                    form.Close();
                }
            }
        }

        [Fact]
        public void FormIsHiddenForABlockAndCursorWaitsForOne()
        {
            using (Form form = new Form())
            {
                form.Show();
                // The form stays hidden until the using block ends and is then shown again.
                using (new CFormShowHide(form))
                {
                    Assert.False(form.Visible);
                }
                Assert.True(form.Visible);
                form.Close();
            }

            // A cursor other than the default proves that CWaitCursor restores the previous cursor
            // rather than a fixed one.
            Cursor.Current = Cursors.Hand;
            using (new CWaitCursor())
            {
                Assert.Equal(Cursors.WaitCursor, Cursor.Current);
            }
            Assert.Equal(Cursors.Hand, Cursor.Current);
        }

        /// <summary>
        /// Low and High carry Description texts; Normal has none and is expected to show its name.
        /// </summary>
        [TypeConverter(typeof(CEnumPropertyGridConverter))]
        public enum EPriority
        {
            [Description("Low priority")] Low,
            [Description("Urgent!")] High,
            Normal,
        }

        public class CTask
        {
            public EPriority Priority { get; set; }
        }

        [Fact]
        public void PropertyGridShowsAndTakesEnumDescriptions()
        {
            CTask task = new CTask { Priority = EPriority.High };
            using (Form form = new Form())
            using (PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = task })
            {
                form.Controls.Add(grid);
                form.Show();

                // The selected item may sit deep in the grid, so walking up to the root lets
                // FindItem search the whole tree.
                GridItem item = grid.SelectedGridItem;
                while (item.Parent != null) item = item.Parent;
                item = FindItem(item, "Priority");
                TypeConverter converter = item.PropertyDescriptor.Converter;
                Assert.IsType<CEnumPropertyGridConverter>(converter);
                // The converter maps the value to its Description text.
                Assert.Equal("Urgent!", converter.ConvertToString(item.Value));
                Assert.Equal("Normal", converter.ConvertToString(EPriority.Normal));

                // Setting through the property descriptor mirrors a user picking the text in the
                // grid.
                item.PropertyDescriptor.SetValue(task, converter.ConvertFromString("Low priority"));
                Assert.Equal(EPriority.Low, task.Priority);
                Assert.Equal(EPriority.Normal, converter.ConvertFromString("Normal"));
                // Text that is neither a description nor a name throws.
                Assert.Throws<ArgumentException>(() => converter.ConvertFromString("Unknown"));
                form.Close();
            }
        }

        /// <summary>
        /// Depth-first search by label; returns null when no item in the subtree matches.
        /// </summary>
        static GridItem FindItem(GridItem parent, string strLabel)
        {
            foreach (GridItem child in parent.GridItems)
            {
                GridItem found = child.Label == strLabel ? child : FindItem(child, strLabel);
                if (found != null) return found;
            }
            return null;
        }
    }
}
