/*
 * Collects the model's localization resource dictionaries and renames each one before returning
 * them.
 */
namespace SafePmt.Application.Core.Pmt.Model
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using SafePlc.Common.Localization.Manager;
	public static class PmtModelExtensions
	{
		/// <summary>
		/// Returns resources with names changed to avoid name overlap with plugin resources
		/// </summary>
		public static IEnumerable<ResourceDictionary> GetLocalizationResources(this IPmtModel model)
		{
			var retval = new List<ResourceDictionary>();

			foreach (var resource in model.Resources.Where(x => x.Content.IsLocalizationResource()))
			{
				var oldName = resource.Name.GetInternalLocalizationResourceName();
				var content = resource.Content;
				
				// Sets on the dictionary the name that GetInternalLocalizationResourceName derives
				// from the resource's Name. The dictionary is the instance held by the model, so
				// the model's resource carries the new name too.
				content.SetInternalLocalizationResourceName(oldName);
				
				retval.Add(content);
			}

			return retval;
		}
	}
}
