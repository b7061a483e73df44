/*
 * Loads seven XML templates from fixed relative paths once, when the type is first used, and hands
 * out fresh parsed copies. The static constructor builds the name and content maps before loading
 * the templates, because the slave configuration paths are derived from the name map. Contents are
 * kept as strings, and GetTemplate parses a new XElement on each call, so callers can change their
 * result without affecting anyone else. Only Network, Terminal and Wiring have configuration
 * names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using static SafePLC.AppInfo;
using SafePLC.Common.Logger;

using SafePLC.Core.Utilities;

namespace SafePLC.Core.Library
{
	public class LibraryTemplateService : ILibraryTemplateService
	{

		#region private static properties

		/// <summary>
		/// Serialized template roots. A field is null when loading returned nothing, and
		/// GetTemplate then throws when it parses the null.
		/// </summary>
		private static string _networkTemplateContent;
		private static string _terminalTemplateContent;
		private static string _wiringTemplateContent;
		private static string _directoryDefinitionTemplateContent;
		private static string _profileCodeTemplateContent;
		private static string _profileDirectoryDefinitionTemplateContent;
		private static string _profileFunctionalSchemeTemplateContent;

		private static readonly IDictionary<TemplateTypes, string> _configNamesMapping;
		/// <summary>
		/// The lambdas read the fields at call time instead of capturing their values when the map
		/// is built, before the templates are loaded.
		/// </summary>
		private static readonly IDictionary<TemplateTypes, Func<string>> _templateContentsMapping;

		#endregion

		#region ctor

		static LibraryTemplateService()
		{
			// Order matters here: InitializeTemplates calls GetConfigTemplateName, which reads
			// _configNamesMapping.
			InitializeConfigNamesMapping(out _configNamesMapping);
			InitializeTemplateContentsMapping(out _templateContentsMapping);
			InitializeTemplates();
		}

		#endregion
		#region ILibraryTemplateService

		public XElement GetTemplate(TemplateTypes type)
		{
			// A type without an entry throws KeyNotFoundException.
			var contentBuilder = _templateContentsMapping[type];
			return XElement.Parse(contentBuilder());
		}

		#endregion

		#region ILibraryTemplateService explicit

		string ILibraryTemplateService.GetConfigTemplateName(TemplateTypes type)
		{
			return GetConfigTemplateName(type);
		}

		#endregion

		#region private static helpers

		private static void InitializeConfigNamesMapping(out IDictionary<TemplateTypes, string> mapping)
		{
			mapping = new Dictionary<TemplateTypes, string>
			{
				[TemplateTypes.Network] = Const.NetworkConfigName,
				[TemplateTypes.Terminal] = Const.TerminalConfigName,
				[TemplateTypes.Wiring] = Const.WiringConfigName
			};
		}

		private static void InitializeTemplateContentsMapping(out IDictionary<TemplateTypes, Func<string>> mapping)
		{
			mapping = new Dictionary<TemplateTypes, Func<string>>
			{
				[TemplateTypes.Network] = () => _networkTemplateContent,
				[TemplateTypes.Terminal] = () => _terminalTemplateContent,
				[TemplateTypes.Wiring] = () => _wiringTemplateContent,
				[TemplateTypes.DirectoryDefinition] = () => _directoryDefinitionTemplateContent,
				[TemplateTypes.ProfileCode] = () => _profileCodeTemplateContent,
				[TemplateTypes.ProfileDirectoryDefinition] = () => _profileDirectoryDefinitionTemplateContent,
				[TemplateTypes.ProfileFunctionalScheme] = () => _profileFunctionalSchemeTemplateContent
			};
		}

		private static void InitializeTemplates()
		{
			// One error string is shared by all seven loads and is not read afterwards; no logger
			// is passed.
			string fileError = null;
			_networkTemplateContent = XmlExtension.LoadXmlWithVersionCheck(logger: null, 
				filePathR: GetConfigurationTemplatePath(TemplateTypes.Network),
				error: ref fileError,
				readAttribute: "Root")?.ToString();

			_terminalTemplateContent = XmlExtension.LoadXmlWithVersionCheck(logger: null,
				filePathR: GetConfigurationTemplatePath(TemplateTypes.Terminal),
				error: ref fileError,
				readAttribute: "Root")?.ToString();

			_wiringTemplateContent = XmlExtension.LoadXmlWithVersionCheck(logger: null,
				filePathR: GetConfigurationTemplatePath(TemplateTypes.Wiring),
				error: ref fileError,
				readAttribute: "Root")?.ToString();

			_directoryDefinitionTemplateContent = XmlExtension.LoadXmlWithVersionCheck(logger: null,
				filePathR: GetDirectoryDefinitionTemplatePath(),
				error: ref fileError,
				readAttribute: "Root")?.ToString();

			_profileCodeTemplateContent = XmlExtension.LoadXmlWithVersionCheck(logger: null,
				filePathR: GetProfileTemplatePath() + "\\" + Const.ProfileCodeFileName,
				error: ref fileError,
				readAttribute: "Root")?.ToString();

			_profileDirectoryDefinitionTemplateContent = XmlExtension.LoadXmlWithVersionCheck(logger: null,
				filePathR: GetProfileTemplatePath() + "\\" + Const.ProfileDirectoryDefinitionFileName, 
				error: ref fileError, 
				readAttribute: "Root")?.ToString();

			_profileFunctionalSchemeTemplateContent = XmlExtension.LoadXmlWithVersionCheck(logger: null, 
				filePathR: GetProfileTemplatePath() + "\\" + Const.ProfileFunctionalSchemeFilePath,
				error: ref fileError, 
				readAttribute: "Root")?.ToString();
		}


		private static string GetConfigurationTemplatePath(TemplateTypes type)
		{
			// For Network this gives TemplateSlaveDirectoryPath followed by "\Template Slave -
			// Network\def_Template_Slave_network.xml"; the file name uses the lowercased name.
			var name = GetConfigTemplateName(type);
			return Const.TemplateSlaveDirectoryPath +
				   "\\Template Slave - " + name +
				   "\\def_Template_Slave_" + name.ToLower() + ".xml";
		}

		private static string GetDirectoryDefinitionTemplatePath()
		{
			return Const.TemplateSlaveDirectoryPath + "\\def_Template_Slave.xml";
		}

		private static string GetProfileTemplatePath()
		{
			// Profile templates are located under the configured profiles library path rather than
			// under the slave template directory.
			return PropertiesProvider.ProfilesLibraryPath + "\\Template Profile";
		}

		private static string GetConfigTemplateName(TemplateTypes type)
		{
			// Only Network, Terminal and Wiring are mapped, so any other type throws
			// KeyNotFoundException.
			return _configNamesMapping[type];
		}

		#endregion

		private static class Const
		{

			public const string TemplateSlaveDirectoryPath = "DORNEZA\\Devices\\SMX 2xx Slaves\\Template Slave";
			public const string NetworkConfigName = "Network";
			public const string TerminalConfigName = "Terminal";
			public const string WiringConfigName = "Wiring";
			public const string ProfileCodeFileName = "code.xml";
			public const string ProfileDirectoryDefinitionFileName = "def_Template_Profile.xml";
			/// <summary>
			/// Unlike the other profile file names joined to the profile template path, this one
			/// includes a subfolder.
			/// </summary>
			public const string ProfileFunctionalSchemeFilePath = "Template Profile - Functional" + "\\" +
			                                               "def_Template_Profile - Functional.xml";


		}
	}

}
