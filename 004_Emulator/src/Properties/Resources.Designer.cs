namespace Emulator.Properties
{
    /// <summary>
    /// Strongly typed access to the images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Emulator.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap SigOff
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("SigOff"); }
        }

        internal static global::System.Drawing.Bitmap SigOn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("SigOn"); }
        }

        internal static global::System.Drawing.Bitmap Vergrößern
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Vergrößern"); }
        }

        internal static global::System.Drawing.Bitmap Verkleinern
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Verkleinern"); }
        }
    }
}
