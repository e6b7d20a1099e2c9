using System.Text.RegularExpressions;
using AutoMapper;

namespace DalvoLio.WMS.Publication.Mobile.Model
{
	/// <summary>
	/// Destination naming that keeps each member name whole, so members map by name only and are
	/// never flattened from parts of a source member. AutoMapper 8 inspects the type of such a part
	/// for LINQ extension methods, which fails on the newer runtime for types such as long or
	/// TimeSpan (e.g. StartTime after a source Start).
	/// </summary>
	public class WholeNameNamingConvention : INamingConvention
	{
		public Regex SplittingExpression { get; } = new Regex("^.+$");

		public string SeparatorCharacter => string.Empty;

		public string ReplaceValue(Match match) => match.Value;
	}
}
