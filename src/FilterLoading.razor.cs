/*
 * Shows a fixed 300-pixel-high primary-coloured box with a centred spinner and a
 * screen-reader-only Loading text; it takes no parameters and holds no state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components;
public class FilterLoading : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<div class=\"mb-3 bg-primary d-flex justify-content-center align-items-center\" style=\"height: 300px\"><div class=\"spinner-border text-secondary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
    }
}
