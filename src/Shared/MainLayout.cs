/*
 * Renders every page under this layout as the navigation menu followed by a container div that
 * holds the routed page's Body, with the div carrying the extra attribute b-zs3vnswnf4.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Gardanor.Mobile.Shared
{
    public class  MainLayout : LayoutComponentBase
    {
        protected override  void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<NavMenu>(0);
            __builder.CloseComponent();
            __builder.AddMarkupContent(1, "\r\n\r\n\r\n    ");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "container");
            __builder.AddAttribute(4, "b-zs3vnswnf4");
            __builder.AddContent(5, Body);
            __builder.CloseElement();
        }
    }
}
