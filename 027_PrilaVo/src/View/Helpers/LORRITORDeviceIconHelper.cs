/*
 * Turns a device description into a WPF image source for its icon, as an extension method. GetIcon
 * switches on ItemElementName, which says what kind of value Item holds. Raw icon bytes are
 * decoded from memory. The other image kinds, any unknown kind and a null device all fall back to
 * the bundled default icon, which is loaded from a pack URI.
 */
using LORRITORModel = SafePLC.LORRITOR.Model;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System;

namespace PrilaVo.View.Helpers
{
	internal static class LORRITORDeviceIconHelper
	{
		private const string DEFAULT_DEVICE_ICON_PATH = "pack://application:,,,/SafePLC.LORRITOR.Import;component/Resources/slave16x16.png";

		public static ImageSource GetIcon(this LORRITORModel.EtherCATInfoDescriptionsDevice device)
		{
			if (device is null)
			{
				return LoadDefaultImage();
			}

			var imageDataType = device.ItemElementName;
			var value = device.Item;

			switch (imageDataType)
			{
				case LORRITORModel.ItemChoiceType5.Image:
					return LoadImage();
				case LORRITORModel.ItemChoiceType5.ImageData16x14:
					// The `as` cast gives null when Item is not a byte array, so this case returns
					// null instead of the default icon.
					return LoadImageData(value as byte[]);
				case LORRITORModel.ItemChoiceType5.ImageFile:
					return LoadImageFile();
				default:
					return LoadDefaultImage();
			}
		}

		private static ImageSource LoadImage()
		{
			return LoadDefaultImage();
		}

		private static ImageSource LoadImageData(byte[] data)
		{
			if (data is null)
			{
				return null;
			}

			var result = new BitmapImage();
			var stream = new MemoryStream(data);
			result.BeginInit();
			result.StreamSource = stream;
			result.EndInit();

			return result;
		}

		private static ImageSource LoadImageFile()
		{
			return LoadDefaultImage();
		}

		private static ImageSource LoadDefaultImage()
		{
			var bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.UriSource = new Uri(DEFAULT_DEVICE_ICON_PATH);
			bitmap.EndInit();

			return bitmap;
		}
	}
}
