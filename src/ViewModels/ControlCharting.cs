/*
 * Turns mouse gestures on a canvas into zoom and pan of the chart it hosts. A right-button drag
 * draws a dashed rectangle, and releasing it rescales the view model's scale and offset values so
 * the dragged area fills the series. A left-button drag pans by the pointer's movement since the
 * previous move. Both gestures share the start and end points, the button flags and one rectangle.
 * Each handler finds the chart as the first series of the Chart inside the canvas's first child,
 * and the ChartViewModel as the canvas's DataContext.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ActivatorViewer.ViewModels
{
	public class ControlCharting : Behavior<Canvas>
	{
		/// <summary>
		/// These flags record which drag is under way; each is set when its button is pressed and
		/// cleared on release or when the pointer leaves the canvas.
		/// </summary>
		private bool PressedLeftButton = false;
        private bool PressedRightButton = false;
        /// <summary>
        /// startPoint is where the current drag began, and during a pan it moves to the last
        /// pointer position after each step; endPoint is updated on every move over the canvas,
        /// whether or not a button is pressed.
        /// </summary>
        private Point? startPoint = null;
        private Point? endPoint = null;
        private Rectangle rectangle;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseRightButtonDown += AssociatedObject_MouseRightButtonDown;
            AssociatedObject.MouseRightButtonUp += AssociatedObject_MouseRightButtonUp;
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
            // One rectangle is built here and reused for every right-drag, added to the canvas on
            // press and removed on release or leave; the dash array of 2 and 2 draws equal dashes
            // and gaps in stroke-width units.
            rectangle = new Rectangle
            {
                Stroke = new SolidColorBrush(Colors.Black),
                StrokeThickness = 3,
                StrokeDashArray = new DoubleCollection()
            };
            rectangle.StrokeDashArray.Add(2);
            rectangle.StrokeDashArray.Add(2);
        }

        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the canvas cancels a right-drag without zooming and ends a pan, releasing
            // capture in both cases.
            Action<Canvas> action = Content =>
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
            };
            action(sender as Canvas);
        }

        /// <summary>
        /// A right-drag still in progress ends by zooming to the dragged rectangle. The rectangle
        /// is removed and capture released even when no zoom happens.
        /// </summary>
        private void AssociatedObject_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Action<Canvas> action = Content =>
            {
                if ((Content == null).Equals(false) && PressedRightButton)
                {
                    PressedRightButton = false;
                    Content.Children.Remove(rectangle);
                    Content.ReleaseMouseCapture();
                    Action<ChartViewModel, LineSeries> zoom = (vm, lineSeries) =>
                    {
                        // A series or rectangle with zero width or height would make the ratios
                        // below divide by zero, so zooming is skipped until the series has been
                        // laid out, and for a click or a flat drag.
                        if (vm != null && lineSeries != null && (lineSeries.ActualWidth.Equals(0d) || lineSeries.ActualHeight.Equals(0d) || rectangle.Width.Equals(0d) || rectangle.Height.Equals(0d)).Equals(false))
                        {
                            // startY is the rectangle's top, less a fixed 26, as a fraction of the
                            // series height; a top of 126 on a 400-high series gives 0.25.
                            Action<double> y = startY =>
                            {
                                if (lineSeries.DependentValueBinding.Path.Path.Equals("U"))
                                {
                                    Action<double> u = scale =>
                                    {
                                        // The old value is shifted by startY in old-scale units,
                                        // mapped to the new scale and capped at it: with a
                                        // 400-high series, a 100-high rectangle and ScaleU 1 the
                                        // new scale is 4, and ValueU 1 with startY 0.25 becomes (0
                                        // + 0.25) / 1 * 4 + 1 = 2.
                                        vm.ValueU = Math.Min((vm.ValueU - 1 + startY) / vm.ScaleU * scale + 1, scale);
                                        vm.ScaleU = scale;
                                    };
                                    // New scale is the series height over the rectangle height in
                                    // unscaled units, capped at 10 for the "U" series.
                                    u(Math.Min(lineSeries.ActualHeight / (rectangle.Height / vm.ScaleU), 10));
                                }
                                else
                                {
                                    Action<double> i = scale =>
                                    {
                                        vm.ValueI = Math.Min((vm.ValueI - 1 + startY) / vm.ScaleI * scale + 1, scale);
                                        vm.ScaleI = scale;
                                    };
                                    // Series bound to any other path use ValueI and ScaleI with
                                    // the same mapping, but the scale is capped at 20.
                                    i(Math.Min(lineSeries.ActualHeight / (rectangle.Height / vm.ScaleI), 20));
                                }
                            };
                            y((Math.Min(startPoint.Value.Y, endPoint.Value.Y) - 26) / lineSeries.ActualHeight);
                            Action<double> x = value =>
                            {
                                // The horizontal axis repeats the same mapping on Offset and
                                // Scale, using the rectangle's left edge less a fixed 45 as a
                                // fraction of the series width, with the scale capped at 20.
                                vm.Offset = Math.Min((vm.Offset - 1 + (Math.Min(startPoint.Value.X, endPoint.Value.X) - 45) / lineSeries.ActualWidth) / vm.Scale * value + 1, value);
                                vm.Scale = value;
                            };
                            x(Math.Min(lineSeries.ActualWidth / (rectangle.Width / vm.Scale), 20));
                            // The event is marked handled only when a zoom was actually applied.
                            e.Handled = true;
                        }
                    };
                    // The view model and series are looked up at release time; the canvas's first
                    // child must be a ContentControl holding a Chart, and a first series that is
                    // not a LineSeries skips the zoom.
                    zoom(Content.DataContext as ChartViewModel, ((Content.Children[0] as ContentControl)?.Content as Chart).Series.FirstOrDefault() as LineSeries);
                }
            };
            action(sender as Canvas);
        }
        private void AssociatedObject_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Action<Canvas> action = Content =>
            {
                if ((Content == null).Equals(false))
                {
                    PressedRightButton = true;
                    // A right press starts a zero-size rectangle at the pointer, and mouse capture
                    // keeps move and release events coming to the canvas until it is released.
                    startPoint = e.GetPosition(Content);
                    rectangle.Height = 0;
                    rectangle.Width = 0;
                    Content.Children.Add(rectangle);
                    Canvas.SetLeft(rectangle, startPoint.Value.X);
                    Canvas.SetTop(rectangle, startPoint.Value.Y);
                    Content.CaptureMouse();
                    e.Handled = true;
                }
            };
            action(sender as Canvas);
        }
        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            Action<Canvas> action = Content =>
            {
                if ((Content == null).Equals(false))
                {
                    endPoint = e.GetPosition(Content);
                    if (PressedRightButton)
                    {
                        // The rectangle is kept with positive size and its top-left at the smaller
                        // coordinates, so dragging up or left draws it correctly too.
                        rectangle.Height = Math.Abs(endPoint.Value.Y - startPoint.Value.Y);
                        rectangle.Width = Math.Abs(endPoint.Value.X - startPoint.Value.X);
                        Canvas.SetTop(rectangle, Math.Min(startPoint.Value.Y, endPoint.Value.Y));
                        Canvas.SetLeft(rectangle, Math.Min(startPoint.Value.X, endPoint.Value.X));
                    }
                    if (PressedLeftButton)
                    {
                        Action<ChartViewModel, LineSeries> pan = (vm, lineSeries) =>
                        {
                            if (vm != null && lineSeries != null && (lineSeries.ActualWidth.Equals(0d) || lineSeries.ActualHeight.Equals(0d)).Equals(false))
                            {
                                Action<double> y = vertical =>
                                {
                                    // Moving down by a fraction of the series height lowers ValueU
                                    // or ValueI by that fraction, clamped between 1 and the
                                    // matching scale; a zero step changes nothing.
                                    if (vertical.Equals(0d).Equals(false))
                                        if (lineSeries.DependentValueBinding.Path.Path.Equals("U"))
                                            vm.ValueU = Math.Min(Math.Max(1, vm.ValueU - vertical), vm.ScaleU);
                                        else
                                            vm.ValueI = Math.Min(Math.Max(1, vm.ValueI - vertical), vm.ScaleI);
                                };
                                // Both deltas are taken from startPoint before the horizontal step
                                // resets it, so the vertical step has to be computed first.
                                y((endPoint.Value.Y - startPoint.Value.Y) / lineSeries.ActualHeight);
                                Action<double> x = horizontal =>
                                {
                                    // Resetting startPoint makes each move pan only by the
                                    // distance since the previous move: 50 pixels right on a
                                    // 500-wide series gives 0.1, taking Offset from 1.5 to 1.4,
                                    // never below 1 or above Scale.
                                    startPoint = endPoint;
                                    if (horizontal.Equals(0d).Equals(false))
                                        vm.Offset = Math.Min(Math.Max(1, vm.Offset - horizontal), vm.Scale);
                                };
                                x((endPoint.Value.X - startPoint.Value.X) / lineSeries.ActualWidth);
                            }
                        };
                        pan(Content.DataContext as ChartViewModel, ((Content.Children[0] as ContentControl)?.Content as Chart).Series.FirstOrDefault() as LineSeries);
                    }
                }
            };
            action(sender as Canvas);
        }
        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Action<Canvas> action = Content =>
            {
                if ((Content == null).Equals(false))
                {
                    // Releasing the left button clears the pan flag and capture even when no pan
                    // was in progress.
                    PressedLeftButton = false;
                    Content.ReleaseMouseCapture();
                    e.Handled = true;
                }
            };
            action(sender as Canvas);
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Action<Canvas> action = Content =>
            {
                if ((Content == null).Equals(false))
                {
                    PressedLeftButton = true;
                    startPoint = e.GetPosition(Content);
                    Content.CaptureMouse();
                    e.Handled = true;
                }
            };
            action(sender as Canvas);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unhooks the same six handlers that OnAttached wired up, so the canvas no longer
            // drives the chart.
            AssociatedObject.MouseRightButtonDown -= AssociatedObject_MouseRightButtonDown;
            AssociatedObject.MouseRightButtonUp -= AssociatedObject_MouseRightButtonUp;
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseLeftButtonUp;
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
        }
    }
}
