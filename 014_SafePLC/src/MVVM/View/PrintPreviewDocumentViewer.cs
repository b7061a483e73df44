/*
 * A document viewer whose zoom buttons step by the canvas ZoomIncrement setting and stop at
 * ZoomMin and ZoomMax. Each setting is multiplied by 100 to fit the percentage scale of
 * DocumentViewer.Zoom.
 */
using SafePLC.Core;

namespace SafePLC.MVVM.View
{
    public class PrintPreviewDocumentViewer : System.Windows.Controls.DocumentViewer
    {
        protected override void OnIncreaseZoomCommand()
        {
            double steb = AppInfo.SettingFile.CanvasSettings.ZoomIncrement * 100;
            double maxzoom = AppInfo.SettingFile.CanvasSettings.ZoomMax * 100;

            double newZoom = Zoom + steb;
            // For example, with zoom 195, step 10 and a maximum of 200, the result 205 is clamped
            // to 200.
            if (newZoom > maxzoom) { newZoom = maxzoom; }

            Zoom = newZoom;
        }

        protected override void OnDecreaseZoomCommand()
        {
            double steb = AppInfo.SettingFile.CanvasSettings.ZoomIncrement * 100;
            double minZoom = AppInfo.SettingFile.CanvasSettings.ZoomMin * 100;

            double newZoom = Zoom - steb;
            // For example, with zoom 15, step 10 and a minimum of 10, the result 5 is raised to
            // 10.
            if (newZoom < minZoom) { newZoom = minZoom; }

            Zoom = newZoom;
        }
    }
}
