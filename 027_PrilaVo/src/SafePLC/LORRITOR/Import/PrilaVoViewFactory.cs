using PrilaVo;
using PrilaVo.View;
using PrilaVo.View.ViewModels;

namespace SafePLC.LORRITOR.Import
{
    public class PrilaVoViewFactory
    {
        public PrilaVoViewFactory(PrilaVoViewModel prilaVoViewModel)
        {
            _prilaVoViewModel = prilaVoViewModel;
        }

        /// <summary>
        /// Each factory holds one view model, so calling this twice gives both views the same
        /// instance with the latest settings applied.
        /// </summary>
        public PrilaVoView CreatePrilaVoView(PrilaVoViewSettings settings)
        {
            // Apply the settings to the view model before passing it further (as a view's DataContext)
            _prilaVoViewModel.ApplySettings(settings);

            return new PrilaVoView { DataContext = _prilaVoViewModel };
        }

        private readonly PrilaVoViewModel _prilaVoViewModel;
    }
}
