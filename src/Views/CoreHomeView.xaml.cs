/*
 * Slides a sidebar open or closed by animating the Width of SidebarContent. On each DataContext
 * change the view resubscribes to the home view model's IsSidebarOpenObservable, and each value it
 * pushes starts an open or close animation. Opening targets the inner content's natural width, and
 * closing targets SidebarClosedWidth. A mouse down on ActiveItem asks the view model to close the
 * sidebar.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Desktop.Views
{
    /// <summary>
    /// Interaction logic for CoreHomeView.xaml
    /// </summary>
    public partial class CoreHomeView
    {
        private IHomeViewModel homeViewModel;
        private Storyboard storyboard;
        private IDisposable sidebarSubscription;

        public CoreHomeView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                // The previous view model's subscription is dropped first. Any DataContext other than
                // an IHomeViewModel leaves this field null and adds no subscription.
                sidebarSubscription?.Dispose();
                homeViewModel = DataContext as IHomeViewModel;
                if (homeViewModel == null) return;

                // add subscription to sidebar view model observable action to open or close content
                sidebarSubscription = homeViewModel.IsSidebarOpenObservable.Subscribe(
                    isSidebarOpen =>
                    {
                        if (isSidebarOpen)
                        {
                          OpenSidebarWithAnimation();
                        }
                        else
                        {
                          CloseSidebarWithAnimation();
                        }
                    });
            };

            // Passing true for handledEventsToo runs this handler even when a child control has
            // already marked the mouse down as handled; homeViewModel is read at click time, so
            // the latest DataContext's view model is used.
            ActiveItem.AddHandler(MouseDownEvent, new RoutedEventHandler((s, e) => homeViewModel.CloseSidebar()), true);
        }

        private void CloseSidebarWithAnimation()
        {
            // Starting from ActualWidth lets a close that interrupts an opening continue from the
            // sidebar's current width instead of jumping.
            AnimateSidebar(SidebarContent.ActualWidth, SidebarClosedWidth);
        }

        private void OpenSidebarWithAnimation()
        {
            // Measuring with infinite space makes DesiredSize report the content's full
            // unconstrained width, which becomes the open target whatever the current width is.
            SidebarInsideContent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            AnimateSidebar(SidebarContent.ActualWidth, SidebarInsideContent.DesiredSize.Width);
        }

        private void AnimateSidebar(double from, double to)
        {
            // The earlier storyboard is stopped so only the new animation drives Width; the start
            // width was already taken from ActualWidth.
            if (storyboard != null)
            {
                storyboard.Stop();
            }

            var sidebarAnimation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromSeconds(0.4)),
                EasingFunction = new CircleEase {EasingMode = EasingMode.EaseOut}
            };
            Storyboard.SetTarget(sidebarAnimation, SidebarContent);
            Storyboard.SetTargetProperty(sidebarAnimation, new PropertyPath(WidthProperty));

            storyboard = new Storyboard();
            storyboard.Children.Add(sidebarAnimation);

            storyboard.Begin();
        }
    }
}
