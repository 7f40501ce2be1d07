/*
 * Mounts an interactive map in a 500-pixel-high box by importing a browser script module after the
 * first render and applying the string parameters through script calls. Centre, zoom, marker,
 * country regions and labels are applied in that order, each only when its parameter is set. Every
 * script call returns a map reference that replaces the stored one, so each step works on the
 * result of the step before.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Dorvevel.OrchardCore.Evvelia.Shared.Models;
using Dorvevel.OrchardCore.Evvelia.Shared.Models.HelperModels;
using System.Net.Http;
using System.Text.Json;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components;
public class Map : ComponentBase, IAsyncDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "w-100 bg-secondary position-relative");
        __builder.AddAttribute(2, "style", "height: 500px");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "position-absolute top-0 end-0 bottom-0 start-0");
        // The captured element reference is only usable after rendering, which is why the map is
        // built in OnAfterRenderAsync rather than earlier.
        __builder.AddElementReferenceCapture(5, delegate (Microsoft.AspNetCore.Components.ElementReference __value)
        {
            mapElement = __value;
        });
        __builder.CloseElement();
        __builder.CloseElement();
    }
    private ElementReference mapElement;
    [Inject]
    private NavigationManager navigationManager { get; set; }
    [Inject]
    private HttpClient Http { get; set; }
    [Inject]
    private IJSRuntime JS { get; set; }
    [Parameter]
    public string? ShowLabels { get; set; }
    [Parameter]
    public string? Center { get; set; }
    [Parameter]
    public string? Zoom { get; set; }
    [Parameter]
    public string? Coordinate { get; set; }
    [Parameter]
    public string? MarkerImage { get; set; }
    [Parameter]
    public string? Country { get; set; }
    [Parameter]
    public string? CountryId { get; set; }
    private IJSObjectReference? mapModule;
    private IJSObjectReference? mapInstance;
    /// <summary>
    /// Handed to the regions layer so script code can call back into Navigate; created in
    /// OnInitialized and released in DisposeAsync.
    /// </summary>
    DotNetObjectReference<Map>? objRef;

    protected override void OnInitialized()
    {

        objRef = DotNetObjectReference.Create(this);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The import path carries today's date as a query value, so the URL changes once a day
            // and a browser-cached copy of the module is fetched again the next day.
            mapModule = await JS.InvokeAsync<IJSObjectReference>("import", "./Dorvevel.OrchardCore.Evvelia/js/mapComponent.js?v=" + DateTime.Today.ToString("yyyyMMdd"));
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("addMapToElement", mapElement);
            if (!string.IsNullOrEmpty(Center))
            {
                await SetCenter(Center);
            }
            if (!string.IsNullOrEmpty(Zoom))
            {
                await SetZoom(Zoom);
            }
            if (!string.IsNullOrEmpty(Coordinate))
            {
                await SetCoordinate(Coordinate);
            }
            if (!string.IsNullOrEmpty(CountryId))
            {
                await SetCountryRegions(CountryId);
            }
            // Labels are turned on only for the text True in any letter case; values such as yes
            // or 1 leave them off.
            if (!string.IsNullOrEmpty(ShowLabels) && string.Equals(ShowLabels, "True", StringComparison.InvariantCultureIgnoreCase))
            {
                await SetLabels();
            }

        }
    }
    private async Task SetCoordinate(string coordinate)
    {

        // Coordinate holds JSON text for a Coordinate model; malformed JSON makes the deserializer
        // throw, which ends the first-render setup before the later steps run.
        var coordinateModel = JsonSerializer.Deserialize<Coordinate>(coordinate);
        if (mapModule is not null && mapInstance is not null && coordinateModel != null)
        {
            // An unset MarkerImage is sent as an empty string, so the script always receives a
            // string value.
            var obj = new
            {
                longitude = coordinateModel.Longitude,
                latitude = coordinateModel.Latitude,
                markerImage = !string.IsNullOrEmpty(MarkerImage) ? MarkerImage : "",
            };
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("addMarker", mapInstance, obj);
        }

    }
    private async Task SetCenter(string center)
    {
        var centerModel = JsonSerializer.Deserialize<Coordinate>(center);

        if (mapModule is not null && mapInstance is not null && centerModel != null)
        {
            // Latitude is passed before longitude, the reverse of the field order in the marker
            // object above.
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("setMapCenter", mapInstance, centerModel.Latitude, centerModel.Longitude);
        }
    }
    private async Task SetZoom(string zoom)
    {
        if (mapModule is not null && mapInstance is not null)
        {
            // The zoom is forwarded as the raw parameter string; nothing here parses or
            // range-checks it.
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("setZoom", mapInstance, zoom);
        }
    }

    private async Task SetCountryRegions(string countryId)
    {
        // A failed status is ignored, so the map simply shows no regions; the body is passed to
        // the script as raw text without being parsed here.
        var result = await Http.GetAsync("/api/countries/" + countryId);
        if (result.IsSuccessStatusCode)
        {
            var content = await result.Content.ReadAsStringAsync();

            if (content is not null && mapInstance is not null && mapModule is not null)
            {
                mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("addRegionsLayer", mapInstance, objRef, content);
            }
        }
    }
    private async Task SetLabels()
    {
        if (mapModule is not null && mapInstance is not null)
        {
            mapInstance = await mapModule.InvokeAsync<IJSObjectReference>("setLabels", mapInstance);
        }
    }
    [JSInvokable]
    public void Navigate(string url)
    {

        // The second argument forces a full page load rather than in-app routing.
        navigationManager.NavigateTo(url, true);

    }

    public async ValueTask DisposeAsync()
    {
        // The .NET reference is released first; disposing the script references can throw
        // JSDisconnectedException once the connection is gone, which the catch absorbs.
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
