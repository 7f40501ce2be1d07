// Stand-in for the map module of the Dorvevel.OrchardCore.Evvelia site, on Leaflet (global L) and
// Bootstrap (global bootstrap). Every function but initializePopovers returns the map, which the
// components keep for their next call. No tile layer: there is no network here.

const regionLayers = new WeakMap();
const markerLayers = new WeakMap();
const popoverCards = new WeakMap();

export function addMapToElement(element) {
    return L.map(element).setView([0, 0], 2);
}

// Centre and zoom come one after the other: without animation, the second starts where the first ended.
export function setMapCenter(map, latitude, longitude) {
    return map.setView([latitude, longitude], map.getZoom(), { animate: false });
}

export function setZoom(map, zoom) {
    return map.setZoom(Number(zoom), { animate: false });
}

export function addMarker(map, { latitude, longitude, markerImage }) {
    const icon = markerImage ? L.icon({ iconUrl: markerImage, iconSize: [32, 32], iconAnchor: [16, 32] }) : new L.Icon.Default();
    L.marker([latitude, longitude], { icon }).addTo(map);
    return map;
}

// Each feature of the GeoJSON text is a region with properties id, name and url; a click on one
// asks the component to load its url.
export function addRegionsLayer(map, dotNetRef, text) {
    const layer = L.geoJSON(JSON.parse(text), {
        style: { color: '#198754', weight: 2 },
        onEachFeature: (feature, region) => region.on('click', () => dotNetRef.invokeMethodAsync('Navigate', feature.properties.url)),
    }).addTo(map);
    regionLayers.set(map, layer);
    return map;
}

export function setLabels(map) {
    regionLayers.get(map)?.eachLayer(region => region.bindTooltip(region.feature.properties.name, { permanent: true, direction: 'center' }));
    return map;
}

export function zoomInOnRegion(map, regionIdsJson) {
    const ids = JSON.parse(regionIdsJson);
    const bounds = L.latLngBounds([]);
    regionLayers.get(map)?.eachLayer(region => {
        if (ids.includes(String(region.feature.properties.id))) {
            bounds.extend(region.getBounds());
        }
    });
    return bounds.isValid() ? map.fitBounds(bounds) : map;
}

// The component renders a hidden .marker element with data-lat, data-lng and a .card for each
// result, in the wrapper around the map element. A call replaces the markers of the last one.
export function addMarkersToMap(map) {
    const previous = markerLayers.get(map);
    previous?.eachLayer(marker => bootstrap.Popover.getInstance(marker.getElement())?.dispose());
    previous?.remove();
    const layer = L.layerGroup().addTo(map);
    for (const element of map.getContainer().parentElement.querySelectorAll('.marker')) {
        const marker = L.marker([parseFloat(element.dataset.lat), parseFloat(element.dataset.lng)]).addTo(layer);
        popoverCards.set(marker.getElement(), element.querySelector('.card'));
    }
    markerLayers.set(map, layer);
    return map;
}

export function initializePopovers() {
    for (const icon of document.querySelectorAll('.leaflet-marker-icon')) {
        const card = popoverCards.get(icon);
        if (card) {
            bootstrap.Popover.getOrCreateInstance(icon, { content: () => card.cloneNode(true), html: true, trigger: 'click', placement: 'top', container: 'body', sanitize: false });
        }
    }
}

export function zoomInOnMarkers(map, minLat, minLong, maxLat, maxLong) {
    return map.fitBounds([[minLat, minLong], [maxLat, maxLong]], { padding: [40, 40], maxZoom: 12 });
}
