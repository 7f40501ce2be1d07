/*
 * Shows a map with country regions and hotel search results, plus a hidden card per hotel and an
 * optional loading overlay. Results come from the SearchResults parameter or, when LocationId is
 * set, from a search request after the first render that replaces them and asks for a new render.
 * After each render in which hotels exist and the map is ready, the script adds markers and
 * popovers and then fits the map to the hotels' bounding box.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Dorvevel.OrchardCore.Evvelia.Shared.Models;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components;
public class MapOverview : ComponentBase, IAsyncDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "map-wrapper position-relative rounded shadow");
        __builder.AddAttribute(2, "style", "height:100%;");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "position-absolute top-0 bottom-0 start-0 end-0 bg-primary");
        __builder.AddElementReferenceCapture(5, delegate (Microsoft.AspNetCore.Components.ElementReference __value)
        {
            mapElement = __value;
        });
        __builder.CloseElement();
        // The hotel test lower-cases Type, so Hotel and HOTEL match too; results without a
        // coordinate are skipped because a marker needs a position.
        foreach (var result in SearchResults.Where(r => r.Type.ToLowerInvariant() == "hotel" && r.Coordinate is not null))
        {
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "marker");
            // Hidden marker elements carry data-lat and data-lng attributes plus the card markup;
            // addMarkersToMap later receives only the map reference, not marker data.
            __builder.AddAttribute(8, "style", "display: none;");
            __builder.AddAttribute(9, "data-lat", result.Coordinate.Latitude);
            __builder.AddAttribute(10, "data-lng", result.Coordinate.Longitude);
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "card");
            __builder.OpenElement(13, "img");
            __builder.AddAttribute(14, "src", result.Image);
            __builder.AddAttribute(15, "class", "card-img-top");
            __builder.AddAttribute(16, "alt", result.Title);
            __builder.CloseElement();
            __builder.AddMarkupContent(17, "\r\n                ");
            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "card-body");
            __builder.OpenElement(20, "h5");
            __builder.AddAttribute(21, "class", "card-title");
            __builder.AddContent(22, result.Title);
            __builder.CloseElement();
            __builder.AddMarkupContent(23, "\r\n                    ");
            __builder.OpenElement(24, "a");
            __builder.AddAttribute(25, "class", "btn btn-primary stretched-link");
            __builder.AddAttribute(26, "href", result.Url);
            __builder.AddMarkupContent(27, "\r\n                        Meer info\r\n                    ");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // Covers the whole map with a spinner while Loading is true.
        if (Loading)
        {
            __builder.AddMarkupContent(28, "<div class=\"position-absolute bg-primary start-0 top-0 bottom-0 end-0 d-flex justify-content-center align-items-center\"><div class=\"spinner-border text-secondary\" role=\"status\"><span class=\"sr-only\">Loading...</span></div></div>");
        }
        __builder.CloseElement();
    }
    public MapOverviewModel? MapOveriewModel { get; set; }
    [Inject]
    private NavigationManager navigationManager { get; set; }
    [Inject]
    private HttpClient Http { get; set; }
    [Inject]
    private IJSRuntime JS { get; set; }
    [Parameter]
    public IEnumerable<SearchModel> SearchResults { get; set; } = new List<SearchModel>();
    public bool Loading { get; set; }
    private ElementReference mapElement;
    private IJSObjectReference? mapModule;
    private IJSObjectReference? mapInstance;
    [Parameter, EditorRequired]
    public string? CountryId { get; set; }
    /// <summary>
    /// Comma-separated region ids used to zoom the map once the regions layer has loaded.
    /// </summary>
    [Parameter, EditorRequired]
    public string? RegionIds { get; set; }
    [Parameter]
    public string? LocationId { get; set; }
    DotNetObjectReference<MapOverview>? objRef;

    protected override void OnInitialized()
    {
        objRef = DotNetObjectReference.Create(this);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {

            // Date-stamped import path, so the module URL changes daily and a cached copy is
            // fetched again once the day changes.
            mapModule = await JS.InvokeAsync<IJSObjectReference>("import", "./Dorvevel.OrchardCore.Evvelia/js/mapComponent.js?v=" + DateTime.Today.ToString("yyyyMMdd"));
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("addMapToElement", mapElement);
            if (!string.IsNullOrEmpty(CountryId))
            {
                // Regions load first because zooming to RegionIds needs the regions layer in
                // place.
                await SetCountryRegions(CountryId);
            }
            if (!string.IsNullOrEmpty(LocationId))
            {
                // Only a success status touches SearchResults; a null body keeps the current
                // results, yet a render is still requested.
                var result = await Http.GetAsync("/api/search/locations/" + LocationId);
                if (result.IsSuccessStatusCode)
                {
                    var content = await result.Content.ReadFromJsonAsync<IEnumerable<SearchModel>?>();
                    if (content is not null)
                    {
                        SearchResults = content;
                    }
                    // Queues a new render so hidden marker elements for the fetched hotels are
                    // written into the page.
                    StateHasChanged();
                }
            }
        }
        // A deferred query: Any and each Min and Max walk SearchResults again, five passes in all.
        var hotels = SearchResults.Where(x => x.Type.ToLowerInvariant() == "hotel" && x.Coordinate is not null);
        if (hotels.Any() && mapModule is not null && mapInstance is not null)
        {
            // Reached on later renders too; one that comes while the first render is still setting
            // up the map skips this, and the first render adds the markers once the map is ready.
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("addMarkersToMap", mapInstance);
            await mapModule.InvokeVoidAsync("initializePopovers");
            // For hotels at latitude 52.1, longitude 4.3 and latitude 51.9, longitude 5.1 this
            // gives minimum latitude 51.9, minimum longitude 4.3, maximum latitude 52.1 and
            // maximum longitude 5.1.
            float minLong = hotels.Min(x => x.Coordinate.Longitude);
            float minLat = hotels.Min(x => x.Coordinate.Latitude);
            float maxLong = hotels.Max(x => x.Coordinate.Longitude);
            float maxLat = hotels.Max(x => x.Coordinate.Latitude);

            // Arguments go latitude before longitude, with the minimum corner first and the
            // maximum corner second.
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("zoomInOnMarkers", mapInstance, minLat, minLong, maxLat, maxLong);
        }
    }
    private async Task AddMarkers()
    {
        if (mapModule is not null && mapInstance is not null)
        {
            foreach (var searchResult in SearchResults.Where(s => s.Coordinate is not null))
            {
                var marker = new
                {
                    longitude = searchResult.Coordinate.Longitude,
                    latitude = searchResult.Coordinate.Latitude,
                    markerImage = searchResult.Image,
                };
                mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("addMarkersToMap", mapInstance, marker);

            }
        }
    }
    private async Task SetCountryRegions(string countryId)
    {
        var result = await Http.GetAsync("/api/countries/" + countryId);
        if (result.IsSuccessStatusCode)
        {
            var content = await result.Content.ReadAsStringAsync();

            if (content is not null && mapInstance is not null && mapModule is not null)
            {
                // objRef lets the regions layer call Navigate back on this component.
                mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("addRegionsLayer", mapInstance, objRef, content);
                if (!string.IsNullOrEmpty(RegionIds))
                {
                    await ZoomInOnRegions();
                }
            }
        }
    }
    private async Task ZoomInOnRegions()
    {
        if (mapInstance is not null && mapModule is not null)
        {
            // For RegionIds 3,7 the split gives the strings 3 and 7, serialized to the JSON text
            // ["3","7"] and passed as one string; pieces are not trimmed, so a space after a comma
            // stays in the id.
            var regions = RegionIds.Split(',');
            var jsonRegions = JsonSerializer.Serialize(regions);
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("zoomInOnRegion", mapInstance, jsonRegions);
        }
    }
    [JSInvokable]
    public void Navigate(string url)
    {

        // Forces a full page load to the given URL rather than in-app routing.
        navigationManager.NavigateTo(url, true);

    }

    public async ValueTask DisposeAsync()
    {
        // The .NET reference is released first, then the script references, whose disposal may
        // throw JSDisconnectedException once the connection is gone.
        objRef?.Dispose();
        try
        {
            if (mapInstance is not null)
            {
                await mapInstance.DisposeAsync();
            }
            if (mapModule is not null)
            {
                await mapModule.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
            // The circuit is gone, and the JS objects went with it.
        }
    }
}
