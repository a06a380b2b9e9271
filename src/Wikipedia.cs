using System.Collections.Generic;
using System.Linq;

namespace MileTix
{
	public class WikipediaPlayerEntry
	{
		#region properties

		public string Name { get; set; }
		public string Url { get; set; }

		#endregion // properties

		#region overrides

		public override string ToString()
		{
			return ( string.Format( @"Name=""{0}"" Url=""{1}""", Name ?? @"<null>", Url ?? @"<null>" ) );
		}

		#endregion // overrides
	}

	public static class Wikipedia
	{
		/// <summary>
		/// Links scraped from a page are site-relative, so they are joined onto this base.
		/// </summary>
		public const string WikipediaBaseUrl = @"http://en.wikipedia.org";

		public const string AstrosPlayersUrl = @"https://en.wikipedia.org/wiki/Category:Houston_Astros_players";
		public const string Colt45sPlayersUrl = @"https://en.wikipedia.org/wiki/Category:Houston_Colt_.45s_players";

		/// <summary>
		/// Reads one category page. The older-page link comes back through nextUrl, which stays
		/// null when there is none. The result is null when no player is found.
		/// </summary>
		public static IEnumerable<WikipediaPlayerEntry> ParsePlayers( string url, out string nextUrl )
		{
			nextUrl = null;
			var list = new List<WikipediaPlayerEntry>();
			var html = Http.ReadFile( url );
			if ( html != null )
			{
				// need to chop off everything after <div class="printfooter"> because it includes a bunch
				//  links to nonprofit organizations that have an overlapping player list
				var msEndFooter = "<div class=\"printfooter\">";
				// Fails when the page has no print footer marker, since IndexOf then returns -1.
				html = html.Substring( 0, html.IndexOf( msEndFooter ) );

				const string pagesIn = @"Pages in category";
				var idx = html.IndexOf( pagesIn );

				//  find the previous page link, which runs up to the following <h3> tag.
				const string previousPage = "previous page";
				var idxPrevious = html.IndexOf( previousPage, idx );
				if ( 0 <= idxPrevious )
				{
					idx = idxPrevious;
					var idxNextH3 = html.IndexOf( @"<h3>", idxPrevious + 1 );
					if ( 0 <= idxNextH3 )
					{
						var previousPortion = html.Substring( idxPrevious, idxNextH3 - idxPrevious );

						const string bHref = "<a href=\"";
						var idxLink = previousPortion.IndexOf( bHref );
						// On the last page "next page" is plain text: no link before the <h3>, no nextUrl.
						if ( 0 <= idxLink )
						{
							idxLink += bHref.Length;
							const string eHref = "\"";
							var idxLinkEnd = previousPortion.IndexOf( eHref, idxLink );
							nextUrl = WikipediaBaseUrl + previousPortion.Substring( idxLink, idxLinkEnd - idxLink ).Replace( "&amp;", "&" );
						}
					}
				}

				// works fine for both Colt45sPlayersUrl and AstrosPlayersUrl
                const string bAItem = @"<li><a href=""";
				// The search starts after the page-link block when one was found, so that link is
				// not read as a player.
				while ( 0 < ( idx = html.IndexOf( bAItem, idx + 1 ) ) )
				{
					// this next generic algorithm to find the desired items is derived from observation of the html. Terse concise knowledge.
					idx += bAItem.Length;
					var idx2 = html.IndexOf( @"""", idx );
					var wikiUrl = WikipediaBaseUrl + html.Substring( idx, idx2 - idx );
					idx = html.IndexOf( @">", idx2 );
					++idx;
					idx2 = html.IndexOf( @"<", idx );

					// there may be a (nickname) in parentheses after the name - get rid of it
					var name = html.Substring( idx, idx2 - idx );
					// The name is cut at the first parenthesis and trimmed, so "Name (pitcher)"
					// becomes "Name".
					if ( name.Contains( "(" ) )
					{
						name = name.Substring( 0, name.IndexOf( "(" ) ).Trim();
					}
					list.Add( new WikipediaPlayerEntry { Url = wikiUrl, Name = name } );
				}
			}
			return ( list.Any() ? list : null );
		}
	}
}
