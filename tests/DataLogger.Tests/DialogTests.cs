/*
 * Tests the OK-button rules of two dialogs and the thinning of DynFilteredPointList. Each dialog
 * test runs the dialog modally and drives it from its Shown handler. Message boxes raised inside
 * that handler are closed and recorded by the base class, so their texts can be compared
 * afterwards.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using ZedGraph;

namespace DataLogger.Tests
{
    /// <summary>
    /// The rules of the dialogs' OK buttons, and the point list behind every curve.
    /// </summary>
    public class DialogTests : Gui
    {
        [Fact]
        public void GoToTimeXDlg_RefusesTextThatIsNoNumber_AndFromNotBelowTo()
        {
            UnitList units = new UnitList(0, "Time");
            units.Add(new Unit(2, "secs", 1, 0));
            GoToTimeXDlg dlg = new GoToTimeXDlg(units, units[0], 1, 2, 0, 10);
            dlg.Shown += delegate
            {
                TextBox from = Find<TextBox>(dlg, "textBox_From"), to = Find<TextBox>(dlg, "textBox_To");
                Button ok = Find<Button>(dlg, "button_OK");
                from.Text = "abc";
                // Text that is not a number is refused with a message, and the dialog stays open.
                ok.PerformClick();
                from.Text = "5";
                to.Text = "5";
                // Equal From and To are refused as well, since To must be strictly greater.
                ok.PerformClick();
                // Each refused click blocks in a message box until the base class's timer closes
                // it, so both texts are recorded by this point.
                Assert.Equal(2, messages.Count);
                Assert.True(dlg.Visible);
                from.Text = "4";
                // From 4 and To 5 pass both checks, so this click closes the dialog with OK.
                ok.PerformClick();
            };

            Assert.Equal(DialogResult.OK, dlg.ShowDialog());
            Assert.Equal(new[] { "From input unrecognised", "To must be greater than From" }, messages);
            Assert.Equal(4, dlg.SelMinX);
            Assert.Equal(5, dlg.SelMaxX);
        }

        [Fact]
        public void SetupUnitsDlg_MarksAndSetsOnlyTheGroupsThatChanged()
        {
            DataLoggerControl control = NewControl();
            control.New(Encoding.ASCII.GetBytes("CG21004711"), false);
            LogFileInfo lfi = FileIO(control).Lfi;
            SetupUnitsDlg dlg = new SetupUnitsDlg(lfi.XTimeUnits, lfi.ConvType.ParamList, lfi.UnitLists);
            dlg.Shown += delegate
            {
                Find<ComboBox>(dlg, "comboBox_UnitGroup1").SelectedIndex = 2;       // pressure in psi
                Find<ComboBox>(dlg, "comboBox_XAxisUnit").SelectedIndex = 1;        // minutes
                Find<Button>(dlg, "button_OK").PerformClick();
            };

            Assert.Equal(DialogResult.OK, dlg.ShowDialog());
            // 1 << 1 is 2, so only the bit of unit group 1 is set and group 0 counts as unchanged.
            Assert.Equal(1 << 1, dlg.UnitListsChangedMask);
            Assert.Equal("psi", lfi.UnitLists[1].SelectedUnit.Name);
            Assert.Equal("°C", lfi.UnitLists[0].SelectedUnit.Name);
            // The chosen X unit is returned by the dialog, while the log's own X unit list keeps
            // "secs".
            Assert.Equal("mins", dlg.XAxisUnit.Name);
            Assert.Equal("secs", lfi.XTimeUnits.SelectedUnit.Name);
        }

        [Fact]
        public void DynFilteredPointList_ThinsTheView_KeepingHighsAndLows_AndExtendsWithNewPoints()
        {
            DynFilteredPointList pl = new DynFilteredPointList { IsApplyHighLowLogic = true };
            Assert.Equal(-1, pl.MaxBoundIndex);
            for (int i = 0; i < 1000; i++)
                pl.Add(i, i == 500 ? 1000 : i % 10);

            // Filtering the range 100 to 899 keeps one extra point on each side, giving bounds 99
            // and 900.
            pl.FilterData(100, 899, 100, false);
            Assert.Equal(99, pl.MinBoundIndex);
            Assert.Equal(900, pl.MaxBoundIndex);
            Assert.InRange(pl.Count, 50, 102);
            PointPair[] shown = Enumerable.Range(0, pl.Count).Select(i => pl[i]).ToArray();
            Assert.Contains(shown, p => p.Y == 1000);
            Assert.Contains(shown, p => p.Y == 0 && p.X > 500);

            for (int i = 1000; i < 1100; i++)
                pl.Add(i, 1);
            // Points added after a filtering are appended to the shown list until FilterData runs
            // again.
            Assert.Equal(1099, pl[pl.Count - 1].X);        // shown before the next filtering
            // The requested range ends beyond the data at 2000, so the upper bound becomes the
            // last point, 1099.
            pl.FilterData(100, 2000, 100, true);
            Assert.Equal(1099, pl.MaxBoundIndex);
            Assert.Equal(99, pl.MinBoundIndex);
            Assert.InRange(pl.Count, 60, 130);
            Assert.Equal(1100, pl.UnFilteredCount);
        }
    }
}
