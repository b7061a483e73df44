using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    internal class ViewModelLocator
    {
        /// <summary>
        /// Static, so all locator instances share it. It becomes true only after the MainVM getter
        /// has resolved the instance.
        /// </summary>
        static bool _isMainConstructed = false;

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Every locator construction points ServiceLocator at the default SimpleIoc container
            // again.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // SimpleIoc only provides singleton ViewModels. That is, you will always accesss the same
            // instance of a ViewModel.

            // Register all your ViewModels here.
            SimpleIoc.Default.Register<MainVM>();
            SimpleIoc.Default.Register<MufViewModel>();
        }

        /// <summary>
        /// Gets the MainVM property.
        /// </summary>
        internal MainVM MainVM
        {
            get
            {
                MainVM mainVM = ServiceLocator.Current.GetInstance<MainVM>();
                // Set after resolving, so it stays false if constructing MainVM throws.
                _isMainConstructed = true;
                return mainVM;
            }
        }

        /// <summary>
        /// 仅用于UI显示，实际仍使用MainVM
        /// </summary>
        internal MainVM MainVmOrDefault
        {
            get
            {
                // Lets display bindings read MainVM without causing it to be constructed. Yields
                // null until something has read MainVM.
                if (!_isMainConstructed)
                {
                    return null;
                }
                return MainVM;
            }
        }

        internal bool IsMainConstructed
        {
            get
            {
                return _isMainConstructed;
            }
        }

        public IMainVM Main
        {
            get
            {
                return MainVM;
            }
        }

        internal MufViewModel MufVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MufViewModel>();
            }
        }

        public IMufVM Muf
        {
            get
            {
                return MufVM;
            }
        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
