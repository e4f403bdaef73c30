/*
 * Lets the user zoom and pan a chart hosted on a canvas by dragging the mouse, by writing scale
 * and position values into the canvas's ChartsViewModel. A right-button drag draws a dashed
 * selection box, and on release the box sets new horizontal and vertical scales and start
 * positions. A left-button drag pans by the distance moved, as a fraction of the series' size. The
 * handlers share the button flags, the two drag points and one reused rectangle, so each button's
 * down event must come before its moves and its up event. Leaving the canvas cancels either drag
 * without zooming.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Interactivity;
using System;

namespace ActivatorViewer.ViewModels
{
    /// <summary>
    /// Every handler works only when the sender is a Canvas, and looks up the view model and the
    /// first series of the chart inside the canvas's first child each time it needs them.
    /// </summary>
    public class ControlChartings : Behavior<Canvas>
    {
        /// <summary>
        /// Set by the down handlers and cleared by the up and leave handlers, these flags select
        /// zooming or panning in MouseMove.
        /// </summary>
        bool PressedLeftButton = false;
        bool PressedRightButton = false;

        /// <summary>
        /// For a zoom, startPoint stays at the press position; for a pan, it is moved to the last
        /// processed position after each move, so each move applies only its own delta.
        /// </summary>
        Point? startPoint;
        Point? endPoint;
        /// <summary>
        /// A single selection box, built once and added to and removed from the canvas for each
        /// right drag.
        /// </summary>
        Rectangle rectangle;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseRightButtonDown += AssociatedObject_MouseRightButtonDown;
            AssociatedObject.MouseRightButtonUp += AssociatedObject_MouseRightButtonUp;
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;

            // A black 3-pixel outline, dashed by the two 2.0 entries added below.
            rectangle = new Rectangle() { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 3.0, StrokeDashArray = new DoubleCollection() };
            rectangle.StrokeDashArray.Add(2.0);
            rectangle.StrokeDashArray.Add(2.0);
        }

        /// <summary>
        /// Cancels a drag in progress: a right drag loses its box and applies no zoom, a left drag
        /// just stops panning.
        /// </summary>
        void AssociatedObject_MouseLeave(object sender, MouseEventArgs e) => (new Action<Canvas>(Content =>
        {
            if ((Content == null).Equals(false))
            {
                if (PressedRightButton)
                {
                    PressedRightButton = false;
                    Content.Children.Remove(rectangle);
                    Content.ReleaseMouseCapture();
                }

                if (PressedLeftButton)
                {
                    PressedLeftButton = false;
                    Content.ReleaseMouseCapture();
                }
            }
        }))(sender as Canvas);

        void AssociatedObject_MouseRightButtonUp(object sender, MouseButtonEventArgs e) => (new Action<Canvas>(Content =>
        {
            // Only a right drag still in progress ends in a zoom.
            if ((Content == null).Equals(false) && PressedRightButton)
            {
                // The box is removed before the zoom, but its Width and Height stay set and are
                // read below.
                PressedRightButton = false;
                Content.Children.Remove(rectangle);
                Content.ReleaseMouseCapture();

                (new Action<ChartsViewModel, LineSeries>((ChartsViewModel vm, LineSeries lineSeries) =>
                {
                    // Skips the zoom when there is no view model or series, before layout has
                    // given the series a size, or when the box has no width or height, which
                    // would otherwise divide by zero.
                    if ((vm == null || lineSeries == null).Equals(false) && (lineSeries.ActualWidth.Equals(0.0) || lineSeries.ActualHeight.Equals(0.0) || rectangle.Width.Equals(0.0) || rectangle.Height.Equals(0.0)).Equals(false))
                    {
                        (new Action<double>(startY =>
                        {
                            if (lineSeries.Tag.Equals("U"))
                                (new Action<double>(scale =>
                                {
                                    // ValueU must be assigned before ScaleU because it divides by
                                    // the old scale. For example, with series height 200, box
                                    // height 50 and ScaleU 1, scale is 4; with ValueU 1 and a box
                                    // top at 76, startY is (76 - 26) / 200 = 0.25, so ValueU
                                    // becomes 0.25 / 1 * 4 + 1 = 2.
                                    vm.ValueU = Math.Min((vm.ValueU - 1.0 + startY) / vm.ScaleU * scale + 1.0, scale);
                                    vm.ScaleU = scale;
                                }))(Math.Min(lineSeries.ActualHeight / (rectangle.Height / vm.ScaleU), 10.0));
                            else
                                (new Action<double>(scale =>
                                {
                                    vm.ValueI = Math.Min((vm.ValueI - 1.0 + startY) / vm.ScaleI * scale + 1.0, scale);
                                    vm.ScaleI = scale;
                                }))(Math.Min(lineSeries.ActualHeight / (rectangle.Height / vm.ScaleI), 20.0));
                        }))((Math.Min(startPoint.Value.Y, endPoint.Value.Y) - 26.0) / lineSeries.ActualHeight);

                        (new Action<double>(value =>
                        {
                            // Offset is likewise assigned before Scale, because it uses the old
                            // Scale. With series width 400, box width 100 and Scale 2, the new
                            // scale is 400 / 50 = 8; with Offset 1 and a box left at 145, Offset
                            // becomes (100 / 400) / 2 * 8 + 1 = 2, which is within the cap of 8.
                            vm.Offset = Math.Min((vm.Offset - 1.0 + (Math.Min(startPoint.Value.X, endPoint.Value.X) - 45.0) / lineSeries.ActualWidth) / vm.Scale * value + 1.0, value);
                            vm.Scale = value;
                        }))(Math.Min((lineSeries.ActualWidth / (rectangle.Width / vm.Scale)), 20.0));

                        // The release is marked handled only when a zoom was applied.
                        e.Handled = true;
                    }
                }))(Content.DataContext as ChartsViewModel, (((Content.Children[0] as ContentControl)?.Content as Chart)?.Series).FirstOrDefault() as LineSeries);
            }
        }))(sender as Canvas);

        /// <summary>
        /// Starts a zoom selection at the press point with an empty box and captures the mouse, so
        /// the drag keeps arriving when the pointer leaves the canvas.
        /// </summary>
        void AssociatedObject_MouseRightButtonDown(object sender, MouseButtonEventArgs e) => (new Action<Canvas>(Content =>
        {
            if ((Content == null).Equals(false))
            {
                PressedRightButton = true;
                startPoint = e.GetPosition(Content);
                // The box is reset to zero size, so a release with no move finds an empty box and
                // does not zoom.
                rectangle.Height = 0.0;
                rectangle.Width = 0.0;
                Content.Children.Add(rectangle);
                Canvas.SetLeft(rectangle, startPoint.Value.X);
                Canvas.SetTop(rectangle, startPoint.Value.Y);
                Content.CaptureMouse();

                e.Handled = true;
            }
        }))(sender as Canvas);

        void AssociatedObject_MouseMove(object sender, MouseEventArgs e) => (new Action<Canvas>(Content =>
        {
            if ((Content == null).Equals(false))
            {
                // endPoint is updated on every move, even without a pressed button. A right-button
                // release with no move in between leaves the box empty, so nothing is zoomed.
                endPoint = e.GetPosition(Content);

                if (PressedRightButton)
                {
                    // The box spans from the press point to the pointer in any direction, with its
                    // top-left at the smaller of each coordinate.
                    rectangle.Height = Math.Abs(endPoint.Value.Y - startPoint.Value.Y);
                    rectangle.Width = Math.Abs(endPoint.Value.X - startPoint.Value.X);
                    Canvas.SetTop(rectangle, Math.Min(startPoint.Value.Y, endPoint.Value.Y));
                    Canvas.SetLeft(rectangle, Math.Min(startPoint.Value.X, endPoint.Value.X));
                }

                if (PressedLeftButton)
                {
                    (new Action<ChartsViewModel, LineSeries>((ChartsViewModel vm, LineSeries lineSeries) =>
                    {
                        // Pans only once layout has given the series a size, because the moved
                        // distance is divided by it.
                        if ((vm == null || lineSeries == null).Equals(false) && (lineSeries.ActualWidth.Equals(0.0) || lineSeries.ActualHeight.Equals(0.0)).Equals(false))
                        {
                            (new Action<double>(vertical =>
                            {
                                // Moving 20 pixels down on a 200-pixel series gives 0.1, so ValueU
                                // goes from 1.5 to 1.4, clamped between 1 and the current scale.
                                if (vertical.Equals(0.0).Equals(false))
                                {
                                    if (lineSeries.Tag.Equals("U"))
                                        vm.ValueU = Math.Min(Math.Max(1.0, vm.ValueU - vertical), vm.ScaleU);
                                    else
                                        vm.ValueI = Math.Min(Math.Max(1.0, vm.ValueI - vertical), vm.ScaleI);
                                }
                            }))((endPoint.Value.Y - startPoint.Value.Y) / lineSeries.ActualHeight);


                            (new Action<double>(horizontal =>
                            {
                                // The argument was already computed from the old startPoint before
                                // this runs, so resetting it here affects only the next move.
                                startPoint = endPoint;
                                if (horizontal.Equals(0.0).Equals(false))
                                    vm.Offset = Math.Min(Math.Max(1.0, vm.Offset - horizontal), vm.Scale);
                            }))((endPoint.Value.X - startPoint.Value.X) / lineSeries.ActualWidth);
                        }
                    }))(Content.DataContext as ChartsViewModel, (((Content.Children[0] as ContentControl)?.Content as Chart)?.Series).FirstOrDefault() as LineSeries);
                }
            }
        }))(sender as Canvas);

        /// <summary>
        /// Ends a pan. It clears the flag and releases capture even if no left drag was started.
        /// </summary>
        void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => (new Action<Canvas>(Content =>
        {
            if ((Content == null).Equals(false))
            {
                PressedLeftButton = false;
                Content.ReleaseMouseCapture();
                e.Handled = true;
            }
        }))(sender as Canvas);

        /// <summary>
        /// Records the pan's anchor point and captures the mouse. MouseMove then moves the chart on
        /// each move until release or leave.
        /// </summary>
        void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => (new Action<Canvas>(Content =>
        {
            if ((Content == null).Equals(false))
            {
                PressedLeftButton = true;
                startPoint = e.GetPosition(Content);
                Content.CaptureMouse();
                e.Handled = true;
            }
        }))(sender as Canvas);

        /// <summary>
        /// Removes every handler added in OnAttached, so a detached canvas no longer changes the
        /// view model.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseRightButtonDown -= AssociatedObject_MouseRightButtonDown;
            AssociatedObject.MouseRightButtonUp -= AssociatedObject_MouseRightButtonUp;
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseLeftButtonUp;
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
        }
    }
}
