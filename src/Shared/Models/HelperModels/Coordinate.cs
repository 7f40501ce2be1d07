/*
 * A latitude and longitude pair, each stored as a float.
 */
namespace Dorvevel.OrchardCore.Evvelia.Shared.Models.HelperModels
{
	public class Coordinate
	{
		public float Latitude { get; set; }
		public float Longitude { get; set; }
	}
}
