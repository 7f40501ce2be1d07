/*
 * Declares a model class that has no properties or other members.
 */
namespace Dorvevel.OrchardCore.Evvelia.Shared.Models
{
	public class MapOverviewModel
	{
	}
}
