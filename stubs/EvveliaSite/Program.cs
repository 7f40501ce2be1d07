// Stand-in for the OrchardCore site with the Dorvevel.OrchardCore.Evvelia module that hosts the
// components: it serves their JS map module, the two API routes they read (from data.json), the
// front-end packages under /lib, and the example page.
using System.Text.Json;
using Dorvevel.OrchardCore.Evvelia.Shared.Models;
using EvveliaSite;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
// Serves the framework's and the library's static web assets from the build output in any environment.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
// The components call the site with relative URLs, so their HttpClient starts at the site's own base URI.
builder.Services.AddScoped(services => new HttpClient { BaseAddress = new Uri(services.GetRequiredService<NavigationManager>().BaseUri) });

var app = builder.Build();
var data = JsonSerializer.Deserialize<SiteData>(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "data.json")), JsonSerializerOptions.Web)!;

app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib",
});
app.UseAntiforgery();
app.MapStaticAssets();

app.MapGet("/api/countries/{countryId}", (string countryId) => data.Countries.TryGetValue(countryId, out var regions)
    ? Results.Json(new
    {
        type = "FeatureCollection",
        features = regions.Select(region => new
        {
            type = "Feature",
            properties = new { region.Id, region.Name, region.Url },
            geometry = new { type = "Polygon", coordinates = new[] { region.Polygon } },
        }),
    })
    : Results.NotFound());
app.MapGet("/api/search/locations/{locationId}", (string locationId) => data.Locations.GetValueOrDefault(locationId, []));

app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();

/// <summary>A region of a country: its outline is a ring of [longitude, latitude] points.</summary>
record Region(int Id, string Name, string Url, double[][] Polygon);

/// <summary>The site's data: regions by country id, search results by location id.</summary>
record SiteData(Dictionary<string, Region[]> Countries, Dictionary<string, SearchModel[]> Locations);
