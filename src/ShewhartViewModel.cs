namespace ShewhartControlCards
{
    using OxyPlot;
    using OxyPlot.Annotations;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using ShewhartControlCards.HelperClasses;
    using System;
    using System.Linq;
    using ShewhartControlCards.Properties;

    /// <summary>
    /// The Shewhart view model.
    /// </summary>
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        #region PlotModelX
        // setup plot model x
        /// <summary>
        /// The setup plot model x.
        /// </summary>
        private void SetupPlotModelX()
        {
            // Clearing first lets this method rebuild the chart on each call without stacking
            // duplicate axes, series or labels.
            OxyPlotModelX.Axes.Clear();
            OxyPlotModelX.Series.Clear();
            OxyPlotModelX.Annotations.Clear();
            OxyPlotModelX.LegendTitle = LegendTitle;
            OxyPlotModelX.LegendOrientation = LegendOrientation.Horizontal;
            OxyPlotModelX.LegendPlacement = LegendPlacement.Outside;
            OxyPlotModelX.LegendPosition = LegendPosition.RightTop;
            OxyPlotModelX.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
            OxyPlotModelX.LegendBorder = OxyColors.Black;
            OxyPlotModelX.IsLegendVisible = ShowLegendProp;

            // With the date axis, point X values must be DateTimeAxis-encoded dates. The 0.1 label
            // offset then means a tenth of a day.
            if (PointsByDateProp == true)
            {
                // Создание объекта оси DateTimeAxis
                OxyPlotModelX.Axes.Add(new DateTimeAxis
                {
                    MajorGridlineStyle = GridLine,
                    Position = AxisPosition.Bottom,
                    StringFormat = "yyyy-MM-dd\nHH:mm:ss",
                    IntervalType = DateTimeIntervalType.Weeks,
                    IntervalLength = IntervalLengthPlot,
                    Title = Resources.SetupPlotModel_Title_Date,
                    AxisTitleDistance = 0.2
                });
            }
            else
            {
                // Создание объекта оси OxyPlot
                OxyPlotModelX.Axes.Add(new LinearAxis
                {
                    MajorGridlineStyle = GridLine,
                    Position = AxisPosition.Bottom,
                    AxisTitleDistance = 0.2,
                    Maximum = Points.Count + 0.9,
                    Minimum = 0.5
                });

                // In sequence mode the view opens at 0.5, but panning is held between 0.9 and
                // Count + 0.9. The extra 0.9 after the last index leaves room for labels drawn at
                // X + 0.1.
                OxyPlotModelX.Axes[0].AbsoluteMinimum = 0.9;
                OxyPlotModelX.Axes[0].AbsoluteMaximum = Points.Count + 0.9;
            }

            // Проверка, есть ли значения больше UclPoints[0].Y
            double max;

            // Only the first point's Y of UclPoints is used, so the limit is taken as one value
            // along the whole line. UclPoints must not be empty here, or indexing throws. The axis
            // maximum is the UCL, or the highest point above it.
            var exceededPoints = Points.Where(p => p.Y > UclPoints[0].Y);
            if (exceededPoints.Count() > 0)
            {
                // Поиск максимального значения среди превышающих UclPoints[0].Y
                max = exceededPoints.Max(p => p.Y);
            }
            else
            {
                // Если нет значений больше UclPoints[0].Y, использовать UclPoints[0].Y
                max = UclPoints[0].Y;
            }

            // Проверка, есть ли значения меньше LclPoints[0].Y
            double min;

            // The axis minimum is the LCL, or the lowest point below it. LclPoints must not be
            // empty.
            var belowPoints = Points.Where(p => p.Y < LclPoints[0].Y);
            if (belowPoints.Count() > 0)
            {
                // Поиск минимального значения среди значений меньше LclPoints[0].Y
                min = belowPoints.Min(p => p.Y);
            }
            else
            {
                // Если нет значений меньше LclPoints[0].Y, использовать LclPoints[0].Y
                min = LclPoints[0].Y;
            }

            // Расчет отступов
            var Step = (max - min) * 0.1;

            // Создание объекта оси значений
            OxyPlotModelX.Axes.Add(new LinearAxis
            {
                MajorGridlineStyle = GridLine,
                Position = AxisPosition.Left,
                Title = XHeader,
                AxisTitleDistance = 0.5,
                TitleFontSize = 14
            });

            // The value axis is padded by a tenth of the span between the extremes. With max 12
            // and min 8, Step is 0.4 and the axis shows 7.6 to 12.4. If max equals min, Step is 0
            // and there is no padding. AbsoluteMinimum stops panning below minus one Step.
            OxyPlotModelX.Axes[1].AbsoluteMinimum = 0d - Step;
            OxyPlotModelX.Axes[1].Minimum = min - Step;
            OxyPlotModelX.Axes[1].Maximum = max + Step;

            // Создание объектов линий
            var pointsPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 0, 150),
                MarkerSize = 4,
                MarkerType = MarkerType.Cross,
                MarkerStroke = OxyColor.FromRgb(0, 0, 0),
                MarkerFill = OxyColor.FromRgb(255, 255, 0),
                LineStyle = LineStyle.Solid
            };

            // Math.Round(double, int) rounds midpoints to even. With RoundProp 2, 5.4321 gives
            // "CL=5.43".
            var centralPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 0, 0),
                Title = "CL=" + Math.Round(CentralPoints[0].Y, RoundProp),
                MarkerType = MarkerType.Cross,
                LineStyle = LineStyle.Dot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            var UPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(150, 0, 0),
                Title = "UCL=" + Math.Round(UclPoints[0].Y, RoundProp),
                LineStyle = LineStyle.LongDash,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            var LPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(150, 0, 0),
                Title = "LCL=" + Math.Round(LclPoints[0].Y, RoundProp),
                LineStyle = LineStyle.LongDash,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            var uWarningPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 100, 0),
                Title = "Uw=" + Math.Round(UWarningLine[0].Y, RoundProp),
                LineStyle = LineStyle.DashDotDot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            var lWarningPlot = new LineSeries
            {
                Color = OxyColor.FromRgb(0, 100, 0),
                Title = "Lw=" + Math.Round(LWarningLine[0].Y, RoundProp),
                LineStyle = LineStyle.DashDotDot,
                StrokeThickness = 1.5,
                MarkerStrokeThickness = 2,
            };

            // Добавление точек в соответствующие серии
            foreach (var point in Points)
            {
                pointsPlot.Points.Add(point);
            }
            foreach (var point in CentralPoints)
            {
                centralPlot.Points.Add(point);
            }
            // Проверяем, что у первого элемента значение Y не равно 0
            if (CentralPoints.First().Y != 0)
            {
                // Создаём текстовую аннотацию для линии CentralPlot
                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "CL",
                    TextPosition = new DataPoint(CentralPoints.LastOrDefault().X + 0.1, CentralPoints.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }

            foreach (var point in UclPoints)
            {
                UPlot.Points.Add(point);
            }

            // The same zero test and placement as the CL label apply to the UCL.
            if (UclPoints.First().Y != 0)
            {
                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "UCL",
                    TextPosition = new DataPoint(UclPoints.LastOrDefault().X + 0.1, UclPoints.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }

            foreach (var point in LclPoints)
            {
                LPlot.Points.Add(point);
            }

            // The LCL label is added whatever its value, unlike the other lines.
            OxyPlotModelX.Annotations.Add(new TextAnnotation
            {
                Text = "LCL",
                TextPosition = new DataPoint(LclPoints.LastOrDefault().X + 0.1, LclPoints.LastOrDefault().Y),
                TextHorizontalAlignment = HorizontalAlignment.Left,
                TextVerticalAlignment = VerticalAlignment.Middle,
                Font = "Times New Roman",
                FontSize = 12,
                TextColor = OxyColors.Black,
                StrokeThickness = 0
            });

            foreach (var point in UWarningLine)
            {
                uWarningPlot.Points.Add(point);
            }
            // The warning labels follow the same rule: none when the first Y is zero.
            if (UWarningLine.First().Y != 0)
            {

                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "Uw",
                    TextPosition = new DataPoint(UWarningLine.LastOrDefault().X + 0.1, UWarningLine.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }
            foreach (var point in LWarningLine)
            {
                lWarningPlot.Points.Add(point);
            }
            if (LWarningLine.First().Y != 0)
            {
                OxyPlotModelX.Annotations.Add(new TextAnnotation
                {
                    Text = "Lw",
                    TextPosition = new DataPoint(LWarningLine.LastOrDefault().X + 0.1, LWarningLine.LastOrDefault().Y),
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextVerticalAlignment = VerticalAlignment.Middle,
                    Font = "Times New Roman",
                    FontSize = 12,
                    TextColor = OxyColors.Black,
                    StrokeThickness = 0
                });
            }

            // Добавление линий на график
            OxyPlotModelX.Series.Add(pointsPlot);
            // Series are drawn in the order they are added, so the limit and warning lines are
            // painted over the measured points.
            OxyPlotModelX.Series.Add(centralPlot);
            OxyPlotModelX.Series.Add(UPlot);
            OxyPlotModelX.Series.Add(LPlot);
            OxyPlotModelX.Series.Add(uWarningPlot);
            OxyPlotModelX.Series.Add(lWarningPlot);
            // Passing true makes OxyPlot re-read the series data, not just redraw.
            OxyPlotModelX.InvalidatePlot(true);
        }
        #endregion
    }
}
