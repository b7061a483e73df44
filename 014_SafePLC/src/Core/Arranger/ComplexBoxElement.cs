/*
 * Adds a list of children to a box element. `AddChild` and `RemoveChild` keep each child's
 * `Parent` in step with membership and ignore duplicate adds or absent removals. Emptiness and
 * `Collect` are both derived from the children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace SafePLC.Core.Arranger
{
	[DebuggerDisplay("{GetType().Name,nq}: children={_children.Count}")]
	class ComplexBoxElement : BoxElement
	{
		protected List<BoxElement> _children = new List<BoxElement>();

		protected ComplexBoxElement()
		{}

		public IEnumerable<BoxElement> Children { get { return _children; } }
		/// <summary>
		/// Empty when no child is non-empty, so an element with zero children counts as empty.
		/// </summary>
		public override bool IsEmpty 
		{ 
			get 
			{
				foreach(var c in _children)
				{
					if (!c.IsEmpty)
						return false;
				}
				return true;
			} 
		}

		public virtual void AddChild(BoxElement childBox)
		{
			if (!_children.Contains(childBox))
			{
				_children.Add(childBox);
				childBox.Parent = this;
			}
		}

		public virtual void RemoveChild(BoxElement childBox)
		{
			if (_children.Contains(childBox))
			{
				_children.Remove(childBox);
				childBox.Parent = null;
			}
		}

		/// <summary>
		/// Only empties the list. Each former child keeps its `Parent` reference.
		/// </summary>
		public virtual void Clear()
		{
			_children.Clear();
		}

		/// <summary>
		/// Pre-order traversal: this element is tested before its children, recursively.
		/// </summary>
		public override void Collect(List<BoxElement> result, System.Predicate<BoxElement> accepter)
		{
			base.Collect(result, accepter);
			foreach (var c in _children)
				c.Collect(result, accepter);
		}
	}
}
