/*
 * Draws a block of text at a fixed offset from the plot area's top-left corner, so its place
 * follows the plot area and not data values.
 */
using OxyPlot;
using OxyPlot.Annotations;

namespace ShewhartControlCards
{
    public class CustomTextAnnotation : Annotation
    {
        public CustomTextAnnotation()
        {

        }

        public string Text { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        public override void Render(IRenderContext rc)
        {
            base.Render(rc);

            // X and Y are added to the plot area's left and top edges; with left 50, top 20, X 10
            // and Y 5, text starts at (60, 25).
            var xx = this.PlotModel.PlotArea.Left + X;
            var yy = this.PlotModel.PlotArea.Top + Y;

            var pos = new ScreenPoint(xx, yy);

            OxyPlot.RenderingExtensions.DrawMultilineText(
                rc,
                pos,
                Text,
                TextColor,
                Font,
                FontSize,
                FontWeight,
                12d);
        }
    }
}
