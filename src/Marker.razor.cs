/*
 * Renders only a fixed Marker heading; it has no parameters, state or behaviour.
 */
using Microsoft.AspNetCore.Components;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components;
public class Marker : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<h3>Marker</h3>");
    }
}
