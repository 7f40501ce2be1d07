/*
 * Shows the Content fragment inside a wrapper with a close button, but only while Show is true;
 * Show starts false, and OpenPopUp and ClosePopup only flip it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components;
public class PopUp : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Show)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "pop-up");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "pop-up-wrapper position-relative");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "pop-up-close shadow position-absolute start-100 top-0 translate-middle");
            // Clicking the close button clears Show, and the re-render that follows the handled
            // event removes the whole pop-up markup.
            __builder.AddAttribute(6, "onclick", new Action(() =>
        {
            ClosePopup();
        }));
            __builder.AddMarkupContent(7, "<i class=\"fa-solid fa-times\"></i>");
            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\r\n            ");
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "pop-up-inner position-relative overflow-hidden");
            __builder.AddContent(11, Content);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
    public bool Show { get; set; } = false;
    [Parameter]
    public RenderFragment Content { get; set; }

    /// <summary>
    /// Only sets Show; the pop-up appears on the component's next render, which this method does
    /// not request itself.
    /// </summary>
    public void OpenPopUp()
    {
        Show = true;
    }
    public void ClosePopup()
    {
        Show = false;
    }
}
