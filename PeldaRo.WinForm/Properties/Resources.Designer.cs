namespace PeldaRo.WinForm.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager? resourceManager;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new System.Resources.ResourceManager("PeldaRo.WinForm.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// The buy button drawn in FormFileList's Action column (a blank placeholder).
        /// </summary>
        internal static System.Drawing.Bitmap buy
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("buy")!;
            }
        }
    }
}
