/*
 * Maps each TemplateTypes value to a template XML element and to the name of its configuration
 * template.
 */
using System.Xml.Linq;

namespace SafePLC.Core.Library
{
    public interface ILibraryTemplateService
    {
        XElement GetTemplate(TemplateTypes type);

        string GetConfigTemplateName(TemplateTypes type);
    }

    public enum TemplateTypes
    {
        /// <summary>
        /// None is the enum's default value, 0.
        /// </summary>
        None,
        Network,
        Terminal,
        Wiring,
        DirectoryDefinition,
        ProfileCode,
        ProfileDirectoryDefinition,
        ProfileFunctionalScheme
    }

}
