/*
 * Shows a picture in a fixed-size dialog. The picture's path comes from the "DcsImage" wrapper in
 * ProvidedData and is read relative to the entry assembly's directory. BeforeOpen runs after the
 * base has set up Window: it finds the "Function" ObjectDataProvider in the content's resources,
 * writes the path into that provider's last method parameter, then reads Image. Reading Image
 * loads the bitmap and, as a side effect, clamps ImageWidth and ImageHeight and sizes the panel
 * properties. StoreCommand closes the dialog with a true result once a provider was found, and
 * nothing is written back to ProvidedData.
 */
#region

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SafePLCBase;
using SafePLCBase.Core.RelayCommands;
using SafePLCBase.Interfaces;
using static SafePLCBase.SafePlcBaseResources;
using SafePLCDialogs.Core.Enums;

#endregion

namespace SafePLCDialogs.Dialogs
{
    public class DcsImage : BaseDialogVM
    {
        #region Fields
        /// <summary>
        /// Set in BeforeOpen; StoreExecute closes the window only when this is non-null.
        /// </summary>
        private ObjectDataProvider _provider;
        /// <summary>
        /// Starts as Custom; the setter goes through SetProperty so bound views see any change.
        /// </summary>
        private DialogButtons _buttonsMode = DialogButtons.Custom;
        const double MAXIMUMHEIGHT = 600;
        const double MAXIMUMWIDTH = 800;
        const double MINIMUMHEIGHT = 200;
        const double MINIMUWIDTH = 200;
        /// <summary>
        /// Height reserved below the picture for the button row; the height clamps test ImageHeight
        /// plus this margin, while the width clamps use ImageWidth alone.
        /// </summary>
        const double CancelbuttonMarging = 50;
        #endregion

        #region Ctor

        public DcsImage()
        {
            StoreCommand = new SafePlcRelayCommand(StoreExecute);
        }
        #endregion

        #region Commands

        public ICommand StoreCommand { get; private set; }
        #endregion

        #region Properties

        #region Overrides of BaseDialogVM

        public override DialogButtons ButtonsMode
        {
            get
            {
                return _buttonsMode;
            }
            protected set
            {
                SetProperty(ref _buttonsMode, value);
            }
        }

        public override string OkBtnText
        {
            get
            {
                // The store button caption is looked up in the localized string table on every
                // read.
                return SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Resolution_Store_Result");
            }
        }
        #endregion



        /// <summary>
        /// Lower-cased copy of ProvidedData["Culture"] set in BeforeOpen; null when that entry is
        /// not a string.
        /// </summary>
        public string Culture { get; private set; }
        /// <summary>
        /// These sizes are written by the Image getter and raise no change notification, so a view
        /// only sees correct values after Image has been read.
        /// </summary>
        public double ImageWidth { get; set; }
        public double ImageHeight {get;set;}
        public double StackPanalWidth { get; set; }
        public double StackPanalHeight { get; set; }


        public virtual BitmapImage Image
        {
            get
            {
                
                // The library path is joined to the directory by plain concatenation, and
                // GetDirectoryName returns no trailing separator, so ImageSourceFromLibrery must
                // begin with one to form a valid absolute URI.
                string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                ImageSourcePath = dir + ImageSourceFromLibrery;
                // Each read of Image creates a new BitmapImage and recomputes all four size
                // properties below.
                BitmapImage image = new BitmapImage(new System.Uri(ImageSourcePath, System.UriKind.Absolute));
               
                if (image != null)
                {
                            
                    ImageHeight = image.Height;
                    // Height is clamped with the margin included: a 580-high picture gives 630 >
                    // 600, so ImageHeight becomes 600; a 120-high picture gives 170 < 200, so it
                    // becomes 200. The panel is then 50 taller than the picture.
                    if (ImageHeight + CancelbuttonMarging > MAXIMUMHEIGHT)
                    {
                        ImageHeight = MAXIMUMHEIGHT;
                    }
                    else if (ImageHeight + CancelbuttonMarging < MINIMUMHEIGHT)
                    {
                        ImageHeight = MINIMUMHEIGHT;
                    }
                    StackPanalHeight = ImageHeight + CancelbuttonMarging;
                    ImageWidth = image.Width;
                    // Width is clamped without a margin: 1000 becomes 800 and 150 becomes 200, and
                    // the panel takes the same width.
                    if (ImageWidth > MAXIMUMWIDTH)
                    {
                        ImageWidth = MAXIMUMWIDTH;
                    }
                    else if (ImageWidth < MINIMUWIDTH)
                    {
                        ImageWidth = MINIMUWIDTH;
                    }
                   
                    StackPanalWidth = ImageWidth;              
                    return image;
                }

                return null;
            }
            
        }

        public BitmapImage ImageSource { get; set; }
        



        public string ImageSourcePath { get; set; }

        public string ImageSourceFromLibrery
        {
            get
            {
                // Returns null when the wrapper is absent or its value is not a string.
                var propertyWrapper = ProvidedData["DcsImage"] as IPropertyWrapper;

                if (propertyWrapper == null || !(propertyWrapper.Value is string))
                {
                    return null;
                }

                return (string)propertyWrapper.Value;
            }
            set
            {
                // Writes through to the caller's wrapper; with no wrapper the assignment is
                // dropped.
                var propertyWrapper = ProvidedData["DcsImage"] as IPropertyWrapper;

                if (propertyWrapper != null)
                {
                    propertyWrapper.Value = value;
                }
            }
        }
        #endregion

        #region Methods
        #region Overrides of BaseDialogVM

        protected override ContentControl GetContent()
        {
            // A missing resource, or one that is not a FrameworkElement, throws rather than
            // opening an empty window.
            var resource = SafePlcDialogsAdapter.GetResource("dcs_Image_dialog") as FrameworkElement;

            if (resource == null)
            {
                throw new NullReferenceException("Content must not be null!");
            }

            return new ContentControl
            {
                Content = resource,
                Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle"),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };
        }

        protected override bool BeforeOpen(System.Collections.Generic.IDictionary<string, object> providedData)
        {
            // The base call must succeed first, because it prepares Window and ProvidedData, which
            // every step below reads.
            if (!base.BeforeOpen(providedData))
            {
                return false;
            }

           // The window cannot be resized; the Image getter's clamps bound the picture instead.
           // The provider is then taken from the resources of the element wrapped by the
           // ContentControl that GetContent built.
           Window.ResizeMode = ResizeMode.NoResize;
            // ReSharper disable once PossibleNullReferenceException
            _provider = Window != null && Window.Content is FrameworkElement
                ? ((FrameworkElement)(Window.Content as ContentControl).Content)
                    .Resources["Function"] as ObjectDataProvider
                : null;

            var factorPos = ProvidedData["DcsImage"] as IPropertyWrapper;
          
            if (_provider != null && factorPos != null)
            {
                var DcsImage = (string)factorPos.Value;
                // The path replaces the provider's last method parameter so the provider's method
                // receives it. The cast above throws if the wrapper holds a non-string. Reading
                // Image next fills in the size properties.
                _provider.MethodParameters[_provider.MethodParameters.Count -1] = DcsImage;
                ImageSource = Image;
                
               
            }
            
            // Culture is kept lower-cased using the invariant culture's rules.
            Culture = ProvidedData != null ? ProvidedData["Culture"] as string : null;
            Culture = Culture != null ? Culture.ToLowerInvariant() : null;

            return true;
        }
        #endregion

        private void StoreExecute()
        {
            // The picture has no result to store, so the command closes once the provider was
            // found.
            if (_provider != null)
            {
                CloseWindow(true);
            }
        }
        #endregion
    }
}
