using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using Emulator.Components;

namespace Emulator.Animations {
    /// <summary>
    /// Base of the marks drawn over the device picture: a circle of the given radius around a
    /// point, registered under its own key in the form's graphicElements, which updateView draws
    /// every frame. Show and Hide add and remove the circle.
    /// </summary>
    internal abstract class ParentAnimation {
        protected EmulatorForm EmulatorForm;
        protected Point Point;
        protected int Radius;
        protected AnimationElement Element;
        private readonly string key;

        internal ParentAnimation(EmulatorForm emuForm, Point point, int radius, Pen pen) {
            this.EmulatorForm = emuForm;
            this.Point = point;
            this.Radius = radius;
            this.key = System.Guid.NewGuid().ToString("N");
            this.Element = new AnimationElement();
            this.Element.Pen = pen;
            this.Element.IsElipse = true;
            this.Element.Rectangles = new List<Rectangle> {
                new Rectangle(point.X - radius, point.Y - radius, 2 * radius, 2 * radius)
            };
        }

        protected void Show() {
            if (EmulatorForm.graphicElements != null)
                EmulatorForm.graphicElements[key] = Element;
        }

        protected void Hide() {
            AnimationElement removed;
            if (EmulatorForm.graphicElements != null)
                EmulatorForm.graphicElements.TryRemove(key, out removed);
        }

        /// <summary>
        /// Timer handler of animations that change over time.
        /// </summary>
        internal virtual void UpdateState(object sender, ElapsedEventArgs e) {
        }
    }
}
