/*
 * Renders one price-level checkbox whose label draws the level as filled and outlined circles and,
 * when positive, a result count. The parent owns the checked state through Selected and learns of
 * clicks through OnSelect.
 */
using Microsoft.AspNetCore.Components;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components;
public class PriceRangeFilter : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "form-check");
        __builder.OpenElement(2, "input");
        __builder.AddAttribute(3, "class", "form-check-input");
        __builder.AddAttribute(4, "type", "checkbox");
        __builder.AddAttribute(5, "checked", Selected);
        // The id is built from PriceIndication and repeated in the label's for attribute, so
        // clicking the label toggles this checkbox.
        __builder.AddAttribute(6, "id", "price-" + PriceIndication.ToString());
        __builder.AddAttribute(7, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, async (Microsoft.AspNetCore.Components.ChangeEventArgs e) =>
        {
            // The change event's value is ignored; the parent gets the price level and decides the
            // new Selected value.
            await OnSelect.InvokeAsync(PriceIndication);
        }));
        __builder.CloseElement();
        __builder.AddMarkupContent(8, "\r\n    ");
        __builder.OpenElement(9, "label");
        __builder.AddAttribute(10, "class", "form-check-label");
        __builder.AddAttribute(11, "for", "price-" + PriceIndication.ToString());
        // Four circles in all: PriceIndication 2 draws two filled and two outlined; a level above
        // 4 draws that many filled circles and no outlined ones.
        for (var i = 0; i < PriceIndication; i++)
        {
            __builder.AddMarkupContent(12, "<i class=\"fa-solid fa-circle me-1\"></i>");
        }
        for (var i = PriceIndication; i < 4; i++)
        {
            __builder.AddMarkupContent(13, "<i class=\"fa-regular fa-circle me-1\"></i>");
        }
        // A zero or negative count hides the parenthesised number.
        if (Count > 0)
        {
            __builder.OpenElement(14, "span");
            __builder.AddContent(15, "(");
            __builder.AddContent(16, Count);
            __builder.AddContent(17, ")");
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
    }
    [Parameter]
    public int PriceIndication { get; set; }
    [Parameter]
    public EventCallback<int> OnSelect { get; set; }
    [Parameter]
    public int Count { get; set; }
    [Parameter]
    public bool Selected { get; set; }
}
