/*
 * Holds one text in Dutch, French and English, set together by the constructor.
 */
namespace Dorvevel.OrchardCore.Evvelia.Blazor.Components.Models
{
	public class TranslationModel
	{
		public string? Dutch { get; set; }
		public string? French { get; set; }
		public string? English { get; set; }

		public TranslationModel(string dutch, string french, string english)
		{
			Dutch = dutch;
			French = french;
			English = english;
		}
	}
}
