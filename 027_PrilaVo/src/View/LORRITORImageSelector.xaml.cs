/*
 * User control that exposes a bindable image and a command. A left-button release on its border in
 * the XAML runs the command with a null parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PrilaVo.View
{
    /// <summary>
    /// Interaction logic for LORRITORImageSelector.xaml
    /// </summary>
    public partial class LORRITORImageSelector : UserControl
    {
        /// <summary>
        /// Both dependency properties default to null; the command is optional.
        /// </summary>
        public static readonly DependencyProperty CurrentImageProperty =
            DependencyProperty.Register(nameof(CurrentImage), typeof(ImageSource), typeof(LORRITORImageSelector),
                new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(LORRITORImageSelector),
                new PropertyMetadata(null));

        public LORRITORImageSelector()
        {
            InitializeComponent();
        }

        public ImageSource CurrentImage
        {
            get => (ImageSource)GetValue(CurrentImageProperty);
            set => SetValue(CurrentImageProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// CanExecute is asked with the same null parameter that Execute receives, so a command
        /// that refuses at that moment is silently not run.
        /// </summary>
        private void ChangeIconBorder_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Invoke the supplied command if any
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }
}
