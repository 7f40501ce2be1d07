/*
 * bUnit tests for the filter components: FilterGroupComponent showing a FilterPropertyComponent as
 * a labelled checkbox, and PriceRangeFilter drawing a price level. Each test renders through the
 * BunitContext base and checks the markup by CSS selector. Where a callback is wired, the test
 * fires a change event and records what the callback receives. RenderGroup builds a group that
 * holds one property, passing that property's parameters through the group's Properties parameter.
 */
using Dorvevel.OrchardCore.Evvelia.Blazor.Components.Helpers;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components.Tests;

public class FilterTests : BunitContext
{
    private IRenderedComponent<FilterGroupComponent> RenderGroup(string title, Action<ComponentParameterCollectionBuilder<FilterPropertyComponent>> property) =>
        Render<FilterGroupComponent>(group => group
            .Add(g => g.Title, title)
            .Add(g => g.Properties, property));

    [Fact]
    public void PropertyIsACheckboxOfItsGroupThatHandsItsNewStateOn()
    {
        var received = new List<bool>();
        var cut = RenderGroup("Stars", p => p
            .Add(x => x.Title, "Five")
            .Add(x => x.Results, 12)
            .Add(x => x.Hint, "Luxury")
            .Add(x => x.OnSelectionChange, (bool selected) => received.Add(selected)));

        Assert.Equal("Stars", cut.Find("h3").TextContent);
        // The checkbox id joins the group title and the property title, so "Stars" and "Five" give
        // checkbox-Stars-Five, and the label's for attribute points at it.
        var box = cut.Find("input#checkbox-Stars-Five");
        Assert.Equal("checkbox-Stars-Five", cut.Find("label").GetAttribute("for"));
        Assert.Contains("(12)", cut.Find("label").TextContent);
        Assert.Equal("Luxury", cut.Find("i.fa-circle-info").GetAttribute("title"));
        Assert.False(box.HasAttribute("checked"));

        // Checking the box hands true to OnSelectionChange, and the re-rendered input then carries
        // the checked attribute.
        box.Change(true);

        Assert.Equal(new[] { true }, received);
        Assert.True(cut.Find("input").HasAttribute("checked"));
    }

    [Fact]
    public void ZeroResultsDisableOnlyAnUnselectedBox()
    {
        // Both properties have zero results. Only the unselected one is disabled, and its label
        // shows no count span. The selected one stays enabled and checked, so it can still be
        // cleared.
        var unselected = RenderGroup("Stars", p => p.Add(x => x.Title, "One").Add(x => x.Results, 0));
        var selected = RenderGroup("Stars", p => p.Add(x => x.Title, "One").Add(x => x.Results, 0).Add(x => x.Selected, true));

        Assert.True(unselected.Find("input").HasAttribute("disabled"));
        Assert.Empty(unselected.FindAll("label span"));
        Assert.False(selected.Find("input").HasAttribute("disabled"));
        Assert.True(selected.Find("input").HasAttribute("checked"));
    }

    [Fact]
    public void HiddenPropertyAndUntitledGroupRenderNothing()
    {
        // An empty group title leaves out the h3, and Visible set to false leaves out the
        // property's input.
        var cut = RenderGroup("", p => p.Add(x => x.Title, "Pool").Add(x => x.Visible, false));

        Assert.Empty(cut.FindAll("h3"));
        Assert.Empty(cut.FindAll("input"));
    }

    [Fact]
    public void PriceRangeFilterDrawsTheLevelAndHandsItOn()
    {
        var received = new List<int>();
        var cut = Render<PriceRangeFilter>(p => p
            .Add(x => x.PriceIndication, 2)
            .Add(x => x.Count, 7)
            .Add(x => x.OnSelect, (int level) => received.Add(level)));

        // The level is drawn as solid circles followed by regular circles, four in all: level 2
        // gives two solid and two regular.
        Assert.Equal(2, cut.FindAll("i.fa-solid.fa-circle").Count);
        Assert.Equal(2, cut.FindAll("i.fa-regular.fa-circle").Count);
        Assert.Equal("(7)", cut.Find("span").TextContent);

        // Each level's radio input has the id price-{level}, and changing it passes that level to
        // OnSelect.
        cut.Find("input#price-2").Change(true);

        Assert.Equal(new[] { 2 }, received);
    }

    [Fact]
    public void PriceRangeFilterHidesAZeroCount()
    {
        // A count of zero drops the "(n)" span, while level 4 still draws four solid circles.
        var cut = Render<PriceRangeFilter>(p => p.Add(x => x.PriceIndication, 4).Add(x => x.Count, 0));

        Assert.Empty(cut.FindAll("span"));
        Assert.Equal(4, cut.FindAll("i.fa-solid").Count);
    }
}
