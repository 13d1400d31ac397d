using System.Configuration;

namespace orui_classic.Installation
{
    /// <summary>
    /// The installed product, from the program's settings (App.config).
    /// </summary>
    public class ProductInfo
    {
        public string CurrentProduct
        {
            get { return ConfigurationManager.AppSettings["CurrentProduct"] ?? ""; }
        }
    }
}
