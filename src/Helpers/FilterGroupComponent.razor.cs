/*
 * Code-behind that declares the group's parameters: a required title and optional property
 * content.
 */
using Microsoft.AspNetCore.Components;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components.Helpers
{
	public partial class FilterGroupComponent
	{
		[Parameter, EditorRequired] public string? Title { get; set; }
		[Parameter] public RenderFragment? Properties { get; set; }
	}
}
