/*
 * Code-behind for a toggleable filter option; toggling flips Selected, then reports the new value
 * through OnSelectionChange.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components.Helpers
{
	public partial class FilterPropertyComponent
	{
		[Parameter, CascadingParameter] public FilterGroupComponent? Group { get; set; }
		[Parameter, EditorRequired] public string? Title { get; set; }
		[Parameter] public bool Visible { get; set; } = true;
		[Parameter] public bool Selected { get; set; }
		[Parameter, EditorRequired] public EventCallback<bool> OnSelectionChange { get; set; }
		[Parameter] public string? Hint { get; set; }
		[Parameter] public int? Results { get; set; }

		private bool Checked => Selected;

		/// <summary>
		/// Zero results disable only unselected options; a null count never disables.
		/// </summary>
		private bool Disabled => Results == 0 && Selected == false;

		private async Task OnSelectionToggle()
		{
			// Flipped locally first, so the callback receives the new state.
			Selected = !Selected;
			await OnSelectionChange.InvokeAsync(Selected);
		}
	}
}
