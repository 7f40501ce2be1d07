/*
 * bUnit tests for Map and MapOverview, which drive a JavaScript map module through JS interop and
 * read region and search data over HTTP. The constructor puts bUnit's JS runtime in loose mode and
 * registers an HttpClient whose SiteHandler answers from the site dictionary. Each test can then
 * check the recorded interop calls, with their order and arguments, against the responses it set
 * up. SlowImport wraps the runtime in one test to hold back the module import.
 */
using Bunit.TestDoubles;
using System.Net;
using System.Text.Json;
using Dorvevel.OrchardCore.Evvelia.Shared.Models;
using Dorvevel.OrchardCore.Evvelia.Shared.Models.HelperModels;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components.Tests;

public class MapTests : BunitContext
{
    /// <summary>
    /// An empty FeatureCollection served for country 1; tests check that it reaches addRegionsLayer
    /// unchanged.
    /// </summary>
    private const string Regions = """{"type":"FeatureCollection","features":[]}""";
    /// <summary>
    /// Maps a request path to its response body; a test may add entries before rendering, as the
    /// location test does.
    /// </summary>
    private readonly Dictionary<string, string> site = new() { ["/api/countries/1"] = Regions };

    public MapTests()
    {
        // Loose mode lets interop calls without a setup return default values, so every call the
        // components make is recorded without planning each one.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The base address lets the components' relative URLs, such as /api/countries/1, resolve
        // to paths that SiteHandler can look up.
        Services.AddSingleton(new HttpClient(new SiteHandler(site)) { BaseAddress = new Uri("http://localhost/") });
    }

    /// <summary>
    /// Fails unless the identifier was invoked exactly once, then returns that single invocation.
    /// </summary>
    private JSRuntimeInvocation Call(string identifier) => Assert.Single(JSInterop.Invocations[identifier]);

    private static SearchModel Result(string type, string title, float lat, float lng) =>
        new() { Type = type, Title = title, Image = "/" + title + ".jpg", Url = "/" + title, Coordinate = new Coordinate { Latitude = lat, Longitude = lng } };

    [Fact]
    public void MapAppliesEveryStepInOrder()
    {
        Render<Map>(p => p
            .Add(x => x.Center, """{"Latitude":52.1,"Longitude":5.1}""")
            .Add(x => x.Zoom, "8")
            .Add(x => x.Coordinate, """{"Latitude":52.5,"Longitude":4.9}""")
            .Add(x => x.CountryId, "1")
            .Add(x => x.ShowLabels, "TRUE"));

        // With every parameter set, each step runs once and in this order. ShowLabels "TRUE" still
        // counts as true, so the comparison ignores letter case.
        Assert.Equal(new[] { "import", "addMapToElement", "setMapCenter", "setZoom", "addMarker", "addRegionsLayer", "setLabels" },
            JSInterop.Invocations.Select(i => i.Identifier));
        Assert.StartsWith("./Dorvevel.OrchardCore.Evvelia/js/mapComponent.js?v=", (string?)Call("import").Arguments[0]);
        // The first argument is skipped. The Center JSON arrives parsed into two floats, latitude
        // then longitude.
        Assert.Equal(new object[] { 52.1f, 5.1f }, Call("setMapCenter").Arguments.Skip(1));
        // The zoom is passed on as the string it was given.
        Assert.Equal("8", Call("setZoom").Arguments[1]);
        // The marker object serializes with camelCase names, longitude before latitude, and an
        // empty markerImage.
        Assert.Equal("""{"longitude":4.9,"latitude":52.5,"markerImage":""}""", JsonSerializer.Serialize(Call("addMarker").Arguments[1]));
        Assert.Equal(Regions, Call("addRegionsLayer").Arguments[2]);
    }

    [Fact]
    public void MapSkipsRegionsOnAFailedStatusAndLabelsUnlessTrue()
    {
        // Country 2 has no entry, so SiteHandler answers 404 and no regions layer is added;
        // "false" for ShowLabels skips setLabels.
        Render<Map>(p => p.Add(x => x.CountryId, "2").Add(x => x.ShowLabels, "false"));

        Assert.Empty(JSInterop.Invocations["addRegionsLayer"]);
        Assert.Empty(JSInterop.Invocations["setLabels"]);
    }

    [Fact]
    public void RegionClickNavigatesWithAFullPageLoad()
    {
        var cut = Render<Map>(p => p.Add(x => x.CountryId, "1"));
        // The second argument of addRegionsLayer is a reference to the Map instance itself, which
        // the script uses to call Navigate back.
        var callback = Assert.IsType<DotNetObjectReference<Map>>(Call("addRegionsLayer").Arguments[1]);
        Assert.Same(cut.Instance, callback.Value);

        cut.InvokeAsync(() => callback.Value.Navigate("/regions/utrecht"));

        var navigation = Services.GetRequiredService<BunitNavigationManager>();
        Assert.Equal("http://localhost/regions/utrecht", navigation.Uri);
        Assert.True(navigation.History.Single().Options.ForceLoad);
    }

    [Fact]
    public void OverviewPutsAMarkerCardOnTheMapForEachHotel()
    {
        // Type matching ignores case, so "Hotel" is kept. The apartment is dropped, and so is the
        // hotel without a coordinate, leaving two cards.
        var cut = Render<MapOverview>(p => p.Add(x => x.SearchResults, new[]
        {
            Result("hotel", "Dunes", 52.1f, 4.3f),
            Result("Hotel", "Castle", 51.9f, 5.1f),
            Result("apartment", "Loft", 50f, 3f),
            new SearchModel { Type = "hotel", Title = "Nowhere" },
        }));

        var cards = cut.FindAll(".marker");
        Assert.Equal(new[] { "Dunes", "Castle" }, cards.Select(c => c.QuerySelector(".card-title")!.TextContent));
        Assert.Equal("52.1", cards[0].GetAttribute("data-lat"));
        Assert.Equal("4.3", cards[0].GetAttribute("data-lng"));
        Assert.Equal("/Dunes.jpg", cards[0].QuerySelector("img")!.GetAttribute("src"));
        Assert.Equal("/Dunes", cards[0].QuerySelector("a")!.GetAttribute("href"));
        Call("addMarkersToMap");
        Call("initializePopovers");
        // Bounds from Dunes (52.1, 4.3) and Castle (51.9, 5.1): the lowest latitude 51.9 and
        // longitude 4.3, then the highest latitude 52.1 and longitude 5.1.
        Assert.Equal(new object[] { 51.9f, 4.3f, 52.1f, 5.1f }, Call("zoomInOnMarkers").Arguments.Skip(1));
    }

    [Fact]
    public void OverviewTakesTheResultsOfItsLocation()
    {
        // Location 5 is served one hotel, written with lowercase JSON names.
        site["/api/search/locations/5"] = """[{"type":"hotel","title":"Harbour","coordinate":{"latitude":53,"longitude":6}}]""";

        var cut = Render<MapOverview>(p => p
            .Add(x => x.LocationId, "5")
            .Add(x => x.SearchResults, new[] { Result("hotel", "Dunes", 52.1f, 4.3f) }));

        // The location fetch is asynchronous, so the test waits. Its results replace the
        // SearchResults parameter, which leaves only Harbour.
        cut.WaitForAssertion(() => Assert.Equal("Harbour", cut.Find(".marker .card-title").TextContent));
        Assert.Single(cut.FindAll(".marker"));
        // A single point gives bounds whose two corners are the same, 53 and 6.
        Assert.Equal(new object[] { 53f, 6f, 53f, 6f }, JSInterop.Invocations["zoomInOnMarkers"].Last().Arguments.Skip(1));
    }

    [Fact]
    public void OverviewResultsThatArriveBeforeItsModuleReachTheMapOnceItLoads()
    {
        var loaded = new TaskCompletionSource();
        // Registered after the constructor, this wrapper replaces bUnit's runtime for this test
        // while still recording calls through it.
        Services.AddSingleton<IJSRuntime>(new SlowImport(JSInterop.JSRuntime, loaded.Task));
        var cut = Render<MapOverview>();

        // Results that arrive while the import is held back do not reach addMarkersToMap.
        cut.Render(p => p.Add(x => x.SearchResults, new[] { Result("hotel", "Dunes", 52.1f, 4.3f) }));
        Assert.Empty(JSInterop.Invocations["addMarkersToMap"]);
        // Releasing the import lets the pending results be sent to the map once.
        loaded.SetResult();

        cut.WaitForAssertion(() => Call("addMarkersToMap"));
    }

    [Fact]
    public void OverviewZoomsToItsRegions()
    {
        // RegionIds "3,7" is split into a JSON array of strings for zoomInOnRegion; with no
        // results, no markers are added.
        Render<MapOverview>(p => p.Add(x => x.CountryId, "1").Add(x => x.RegionIds, "3,7"));

        Assert.Equal(Regions, Call("addRegionsLayer").Arguments[2]);
        Assert.Equal("""["3","7"]""", Call("zoomInOnRegion").Arguments[1]);
        Assert.Empty(JSInterop.Invocations["addMarkersToMap"]);
    }

    private sealed class SlowImport(IJSRuntime js, Task loaded) : IJSRuntime
    {
        /// <summary>
        /// Only "import" waits for the loaded task. Every call, including the import, is then
        /// forwarded to the wrapped runtime, so bUnit still records it.
        /// </summary>
        public async ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            if (identifier == "import")
            {
                await loaded;
            }
            return await js.InvokeAsync<TValue>(identifier, args);
        }

        /// <summary>
        /// The cancellation token is dropped and the call forwarded to the overload above.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) => InvokeAsync<TValue>(identifier, args);
    }

    private sealed class SiteHandler(Dictionary<string, string> site) : HttpMessageHandler
    {
        /// <summary>
        /// Matches on AbsolutePath alone, so any query string is ignored; an unknown path gets a
        /// 404 with no body.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(site.TryGetValue(request.RequestUri!.AbsolutePath, out var body)
                ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body) }
                : new HttpResponseMessage(HttpStatusCode.NotFound));
    }
}
