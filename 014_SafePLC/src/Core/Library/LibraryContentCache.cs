/*
 * Pools WPF elements parsed from library design XAML so they can be reused instead of parsed
 * again. A single lazily created instance holds two stores: elements currently handed out, keyed
 * by their hash code, and detached elements waiting for reuse, keyed by a library element's Path
 * joined to its DesignXaml. An element moves to the pool only after it was registered and then
 * unregistered with a successful detach. Taking one from the pool removes it from its list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Library
{
	internal class LibraryContentCache
	{

		#region private static fields

		private static LibraryContentCache _instance;

		#endregion

		#region private fields

		/// <summary>
		/// Elements handed out, keyed by GetHashCode; when two elements have equal hash codes they
		/// share one slot, and only the first one registered is kept.
		/// </summary>
		private readonly Dictionary<int, FrameworkElement> _cache;
		/// <summary>
		/// Pools of detached elements. The key is plain concatenation: for example, Path
		/// "Lib\def.xml" and DesignXaml "d.xaml" give "Lib\def.xmld.xaml".
		/// </summary>
		private readonly Dictionary<string, List<FrameworkElement>> _availableItems;

		#endregion

		#region ctor

		private LibraryContentCache()
		{
			_cache = new Dictionary<int, FrameworkElement>();
			_availableItems = new Dictionary<string, List<FrameworkElement>>();
		}

		#endregion

		#region public static methods

		/// <summary>
		/// Creates the instance on the first call and returns that same instance afterwards.
		/// </summary>
		public static LibraryContentCache GetChache()
		{
			return _instance ?? (_instance = new LibraryContentCache());
		}
		#endregion

		#region public methods

		public void RegisterElement(FrameworkElement element)
		{
			var hashCode = element.GetHashCode();
			if (!_cache.ContainsKey(hashCode))
				_cache.Add(hashCode, element);
		}


		public void UnregisterElement(FrameworkElement element, LibraryElement libraryElement)
		{
			var filePath = libraryElement.Path;
			var xamlPath = libraryElement.DesignXaml;

			var hashCode = element.GetHashCode();
			var key = filePath + xamlPath;

			FrameworkElement firstElement;
			// The element stored under the hash is the one that gets pooled, and it is not
			// necessarily the argument; an element that was never registered is ignored.
			if (!_cache.TryGetValue(hashCode, out firstElement))
				return;

			// If detaching throws, the element stays in the registered store and is not pooled.
			if (!TryRemoveParentDependency(firstElement))
				return;

			// Clearing DataContext drops the binding source of the previous user before the
			// element is offered again.
			firstElement.DataContext = null;
			_cache.Remove(hashCode);

			List<FrameworkElement> storedElements;
			if (!_availableItems.TryGetValue(key, out storedElements))
			{
				storedElements = new List<FrameworkElement>();
				_availableItems.Add(key, storedElements);
			}

			storedElements.Add(firstElement);
		}

		public bool TryGetAvailableItem(LibraryElement libraryElement, out FrameworkElement item)
		{
			string filePath = libraryElement.Path;
			string xamlPath = libraryElement.DesignXaml;
			var key = filePath + xamlPath;

			List<FrameworkElement> storedElements;
			// A missing key and an emptied list both fall through to returning false with a null
			// item.
			if (_availableItems.TryGetValue(key, out storedElements) && storedElements.Any())
			{
				item = storedElements.First();
				storedElements.Remove(item);
				return true;
			}

			item = null;
			return false;
		}

		#endregion

		#region private static helpers

		private static bool TryRemoveParentDependency(FrameworkElement element)
		{
			try
			{
				RemoveParentDependency(element);
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static void RemoveParentDependency(FrameworkElement element)
		{
			// Handles the four parent kinds below. A null parent or any other parent type leaves
			// the element as it is without throwing, so TryRemoveParentDependency still returns
			// true and the element is pooled.
			var parent = element.Parent;

			var pnl = parent as Panel;
			if (pnl != null)
			{
				pnl.Children.Remove(element);
				return;
			}

			var dec = parent as Decorator;
			if (dec != null)
			{
				// The slot is cleared only while it still holds this element, so a child that was
				// already replaced is left untouched.
				if (dec.Child == element)
				{
					dec.Child = null;
				}

				return;
			}
	
			var pres = parent as ContentPresenter;
			if (pres != null)
			{
				if (pres.Content == element)
				{
					pres.Content = null;
				}

				return;
			}

			var ctrl = parent as ContentControl;
			if (ctrl != null)
			{
				if (ctrl.Content == element)
				{
					ctrl.Content = null;
				}
			}
		}


		#endregion
	}
}
