/*
 * When attached to a window, shows a DevExpress splash window of a configurable type while a wait
 * scope is open, and closes it when the scope ends. On Begin it copies the main window's size,
 * position and state into a settings struct, then passes the settings, the window type and the
 * wait information to DXSplashScreen.Show as one object array. The splash factory creates the
 * window, stores the settings in Tag and sets a view model; on load the window is sized and moved
 * over the main window.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using DevExpress.Xpf.Core;
using Screen = System.Windows.Forms.Screen;

namespace SafePLC.Common.Gui.Interactions.WaitIndicator
{
    public class WaitWindowBehavior : Behavior<Window>
    {
        public static readonly DependencyProperty WaitIndicatorServiceProperty =
            DependencyProperty.Register(
                nameof(WaitIndicatorService), typeof(IWaitIndicatorService),
                typeof(WaitWindowBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty WaitIndicatorWindowTypeProperty =
            DependencyProperty.Register(nameof(WaitIndicatorWindowType), typeof(Type),
                typeof(WaitWindowBehavior),
                new PropertyMetadata(null));

        public IWaitIndicatorService WaitIndicatorService
        {
            get => (IWaitIndicatorService) GetValue(WaitIndicatorServiceProperty);
            set => SetValue(WaitIndicatorServiceProperty, value);
        }

        public Type WaitIndicatorWindowType
        {
            get => (Type) GetValue(WaitIndicatorWindowTypeProperty);
            set => SetValue(WaitIndicatorWindowTypeProperty, value);
        }

        /// <summary>
        /// WaitIndicatorService must be set before the behavior attaches, since it is used here
        /// without a null check.
        /// </summary>
        protected override void OnAttached()
        {
            WaitIndicatorService.Begin += WaitIndicatorService_OnBegin;
            WaitIndicatorService.End += WaitIndicatorService_OnEnd;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            WaitIndicatorService.Begin -= WaitIndicatorService_OnBegin;
            WaitIndicatorService.End -= WaitIndicatorService_OnEnd;
        }

        private void WaitIndicatorService_OnBegin(WaitInformation info)
        {
            var mainWindow = Application.Current.MainWindow;

            if (mainWindow == null)
            {
                return;
            }

            var windowState = mainWindow.WindowState;

            if (windowState == WindowState.Minimized)
            {
                return;
            }

            DXSplashScreen.Show(
                p =>
                {
                    // The array positions are fixed by the caller below: 0 holds the window type,
                    // 1 the settings and 2 the wait information, which is passed on as view model
                    // state.
                    var result = (Window) Activator.CreateInstance((Type) ((object[]) p)[0]);
                    var windowSettings = (WindowSettings) ((object[]) p)[1];
                    result.Tag = windowSettings;

                    result.Loaded += SplashScreenWindow_OnLoaded;
                    result.DataContext = new SplashScreenViewModel {State = ((object[]) p)[2]};
                    return result;
                },
                null,
                new object[]
                {
                    WaitIndicatorWindowType,
                    new WindowSettings
                    {
                        Height = mainWindow.ActualHeight,
                        Width = mainWindow.ActualWidth,
                        Top = mainWindow.Top,
                        Left = mainWindow.Left,
                        DisplayLeft = GetMaximizedWindowLeftPosition(mainWindow),
                        State = windowState
                    },
                    info
                },
                null);
        }

        /// <summary>
        /// Runs once per window, as it detaches itself. A maximized window's Left and Top hold its
        /// restore position, not its place on screen, so for a maximized main window the splash
        /// goes to the top of the working area on the main window's screen. Example: a main window
        /// maximized on a screen whose working area starts at x = 1920 gives Left 1920 and Top 0.
        /// </summary>
        private static void SplashScreenWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var window = (Window) sender;
            window.Loaded -= SplashScreenWindow_OnLoaded;

            window.Dispatcher.Invoke(() =>
            {
                var settings = (WindowSettings) window.Tag;
                var windowState = settings.State;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Height = settings.Height;
                window.Width = settings.Width;
                window.Top = windowState == WindowState.Maximized ? 0 : settings.Top;
                window.Left = windowState == WindowState.Maximized ? settings.DisplayLeft : settings.Left;
            });
        }

        /// <summary>
        /// Closes only an active splash, so an End with no splash open does nothing.
        /// </summary>
        private static void WaitIndicatorService_OnEnd()
        {
            if (DXSplashScreen.IsActive)
            {
                DXSplashScreen.Close();
            }
        }

        /// <summary>
        /// Left edge of the working area of the screen holding the window, found from its Win32
        /// handle through Windows Forms Screen.
        /// </summary>
        private static double GetMaximizedWindowLeftPosition(Window window)
        {
            return Screen.FromHandle(new WindowInteropHelper(window).Handle).WorkingArea.Left;
        }

        private struct WindowSettings
        {
            public double Height { get; set; }

            public double Width { get; set; }

            public double Top { get; set; }

            public double Left { get; set; }

            public double DisplayLeft { get; set; }

            public WindowState State { get; set; }
        }
    }
}
