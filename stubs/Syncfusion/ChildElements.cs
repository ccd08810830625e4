// Stand-in for the Syncfusion Xamarin packages (not the real ones): how the controls keep the views they
// hold in the element tree, so that their BindingContext follows the control's.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.Internals
{
    internal static class ChildElements
    {
        // elNew becomes a child of elOwner (and inherits its BindingContext); elOld stops being one.
        public static void Replace(Element elOwner, Element elOld, Element elNew)
        {
            if (elOld != null && elOld.Parent == elOwner)
                elOld.Parent = null;
            if (elNew != null)
                elNew.Parent = elOwner;
        }

        // Passes elOwner's BindingContext down to the children that inherit it.
        public static void Inherit(Element elOwner, IEnumerable<Element> ieChildren)
        {
            foreach (Element elChild in ieChildren.ToList())
                if (elChild != null && elChild.Parent == elOwner)
                    BindableObject.SetInheritedBindingContext(elChild, elOwner.BindingContext);
        }
    }
}
