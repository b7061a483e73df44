/*
 * Adapts a localization manager to IStringLocalizer, so each lookup returns the manager's
 * translation of the name wrapped in a LocalizedString.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;

namespace SafePmt.Application.Core.Localization
{
    internal class StringLocalizer : IStringLocalizer
    {
        private readonly SafePlc.Common.Localization.Manager.ILocalizationManager _locManager;

        public StringLocalizer(SafePlc.Common.Localization.Manager.ILocalizationManager locManager)
        {
            // A null manager is rejected at construction, so the indexers can call it without
            // checks.
            _locManager = locManager ?? throw new ArgumentException("locManager");
        }

        public LocalizedString this[string name] => new LocalizedString(name, _locManager.Translate(name));

        public LocalizedString this[string name, params object[] arguments] => new LocalizedString(name, _locManager.Translate(name));

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            throw new NotImplementedException();
        }
    }
}
