using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Utilities
{
    //ein paar wichtige informationen zu den Item Container Styles. die Visuellen eigenschaften der Einzelnen Elemente
    //sind in diesen Templates abgelegt
    /*
     das Binding "Binding ., Converter={StaticResource ZConverter}"
     heißt ich binde einfach das Objekt selbst (das Element) an den Converter über welchen
     ich dann ausdrücke die ZIndex und andere Eigenschaften gebe. ("Binding .")
     
     //canvas ist immer gesetzt, leftprop und topprop müssen nicht gesetzt werden
     //dafür wird ein vordefiniertes Template genutzt in diesem sind schon die Left und Top Properties gesetzt 
     //(wie in dem Template zu erkenne).
     
     style Triggers werden genutzt wenn der Zeiger drüberfährt dann die Fläche größer machen und diese auch
     an die Größe anpassen.
     */
    internal class CanvasObjectContainerStyleSelector : StyleSelector
    {
        /// <summary>
        /// The first matching test decides the style, so a type that matches more than one test
        /// gets the earliest one.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            if (element != null && item != null)
            {
                // Tested first, so a child item gets the child style even if it would also match
                // the broader tests below.
                if (item is VisualChildItemVM)
                    return element.FindResource("ItemChildContainerStyle") as Style;

                if (item is VisualItemVM || item is VisualTextItemVM || item is ConJunctionVM)
                    return element.FindResource("CanvasContainerStyle") as Style;

                // Segments and connection managers get a separate style from the items above.
                if (item is ConSegmentVM || item is ConnectionManagerVM)
                    return element.FindResource("CanvasContainerStyleZIndexOnly") as Style;
            }

            // A non-FrameworkElement container or a null item falls back to the base selector.
            return base.SelectStyle(item, container);
        }
    }
}
