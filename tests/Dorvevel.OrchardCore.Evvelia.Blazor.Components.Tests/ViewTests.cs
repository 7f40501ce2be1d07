/*
 * bUnit tests for small view components: Placeholder, FilterLoading, Marker and PopUp. Each test
 * renders a component and checks its markup. The PopUp test opens the pop-up through the renderer
 * and closes it with a click, to check when its content appears.
 */
using Dorvevel.OrchardCore.Evvelia.Blazor.Components.Helpers;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components.Tests;

public class ViewTests : BunitContext
{
    [Fact]
    public void PlaceholderDrawsOneCardPerItemAndNoneForZero()
    {
        // Items sets how many summary cards are drawn; zero draws none.
        Assert.Equal(3, Render<Placeholder>(p => p.Add(x => x.Items, 3)).FindAll(".search-summary").Count);
        Assert.Empty(Render<Placeholder>(p => p.Add(x => x.Items, 0)).FindAll(".search-summary"));
    }

    [Fact]
    public void FilterLoadingAndMarkerRenderTheirMarkup()
    {
        var loading = Render<FilterLoading>();
        Assert.Equal("height: 300px", loading.Find("div").GetAttribute("style"));
        Assert.Equal("status", loading.Find(".spinner-border").GetAttribute("role"));

        Assert.Equal("Marker", Render<Marker>().Find("h3").TextContent);
    }

    [Fact]
    public void PopUpShowsItsContentFromOpenUntilClosed()
    {
        var cut = Render<PopUp>(p => p.Add(x => x.Content, "<p>Hello</p>"));
        // A pop-up that has not been opened renders no markup at all.
        Assert.Empty(cut.Markup.Trim());

        // OpenPopUp runs on the renderer's dispatcher, and the test re-renders before it reads the
        // content.
        cut.InvokeAsync(cut.Instance.OpenPopUp);
        cut.Render();
        Assert.Equal("Hello", cut.Find(".pop-up-inner p").TextContent);

        // Clicking the close button empties the markup again.
        cut.Find(".pop-up-close").Click();
        Assert.Empty(cut.Markup.Trim());
    }
}
