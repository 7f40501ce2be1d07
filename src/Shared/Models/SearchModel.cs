/*
 * One search result: a type, which defaults to an empty string, and an optional title, image, URL
 * and map coordinate.
 */
using Dorvevel.OrchardCore.Evvelia.Shared.Models.HelperModels;

namespace Dorvevel.OrchardCore.Evvelia.Shared.Models
{
	public class SearchModel
	{
		public string Type { get; set; } = "";
		public string? Title { get; set; }
		public string? Image { get; set; }
		public string? Url { get; set; }
		public Coordinate? Coordinate { get; set; }
	}
}
