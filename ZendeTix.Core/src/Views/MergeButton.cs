/*
 * Button subclass carrying caller-set layout data: X and Y, grid Row and Column, MergeAndDevid,
 * and IsMain, which defaults to false.
 */
using Xamarin.Forms;

namespace ZendeTix.Core.Views
{
    public class MergeButton:Button
    {
        public int MergeAndDevid { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public bool IsMain { get; set; } = false;
    }
}
