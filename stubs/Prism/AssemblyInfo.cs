// Stand-in for Prism: the XAML namespace under which a shell names its regions (prism:RegionManager.RegionName).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
