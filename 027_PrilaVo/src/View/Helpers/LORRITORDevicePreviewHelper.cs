/*
 * Lets the user pick an image file and loads it as a preview bitmap, rejecting images wider or
 * taller than a fixed pixel limit. TryGetPreview asks the interaction handler for a path, loads
 * the file through GetPreview, and reports an oversized image with a message. Its out values stay
 * null unless it returns true. GetDefaultPreview loads a bundled image instead.
 */
using SafePLC.Common.Gui.Interactions;
using System.IO;
using System.Windows.Media.Imaging;

namespace PrilaVo.View.Helpers
{
	public static class LORRITORDevicePreviewHelper
	{
		public static bool TryGetPreview(IInteractionHandler interactionHandler, out BitmapImage resultPreview, out string resultPreviewPath)
		{
			resultPreview = null;
			resultPreviewPath = null;

			// A null handler also gives a null path here, so the method returns false without
			// showing anything.
			var previewPath = interactionHandler?.GetFilePath(GetFilePathReason.OpenFile);
			if (previewPath is null)
			{
				return false;
			}

			var preview = GetPreview(previewPath);
			// Either side above 2000 fails: 2000 x 2000 passes, but 2001 x 10 is rejected.
			if (preview.PixelHeight > Const.PreviewMaximumSize || preview.PixelWidth > Const.PreviewMaximumSize)
			{
				interactionHandler.ShowMessage("LORRITOR Import", Const.PreviewSizeLargerThanMaximumSizeErrorMessage);
				return false;
			}

			resultPreview = preview;
			resultPreviewPath = previewPath;

			return true;
		}

		public static BitmapImage GetPreview(string previewPath)
		{
			var fileStream = new FileStream(previewPath, FileMode.Open, FileAccess.Read);
			var preview = new BitmapImage();
			preview.BeginInit();
			preview.StreamSource = fileStream;
			preview.EndInit();

			return preview;
		}

		public static BitmapImage GetDefaultPreview()
		{
			var bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.UriSource = new System.Uri(Const.DefaultPreviewPath);
			bitmap.EndInit();

			return bitmap;
		}

		private static class Const
		{
			public const string DefaultPreviewPath = "pack://application:,,,/SafePLC.LORRITOR.Import;component/Resources/slave-preview.jpg";

			public const int PreviewMaximumSize = 2000;

			public static readonly string PreviewSizeLargerThanMaximumSizeErrorMessage =
				$"Maximum image size is {PreviewMaximumSize} x {PreviewMaximumSize} px";
		}

	}
}
