/*
 * Holds one drawable animation item: a list of rectangles, the pen to draw them with, and whether
 * they are ellipses.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Emulator.Components
{
    /// <summary>
    /// Animation elements container
    /// </summary>
    internal class AnimationElement
    {
        public List<Rectangle> Rectangles { get; set; }
        public Pen Pen { get; set; }
        public bool IsElipse { get; set; }

        public AnimationElement()
        {
            this.IsElipse = false;
        }
    }
}
