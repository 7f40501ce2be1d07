/*
 * Code-behind that declares the required Items count for the placeholder component.
 */
using Microsoft.AspNetCore.Components;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components.Helpers
{
	public partial class Placeholder
	{
		[Parameter, EditorRequired] public int Items { get; set; }
	}
}
