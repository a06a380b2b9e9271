using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Reflection;

namespace MileTix
{
	/// <summary>
	/// Shared string, HTML, file, web, formatting and calendar helpers; every member is static and
	/// the type initializer changes process-wide web request settings.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// HTML entity to string dictionary.
		/// </summary>
		public static readonly IDictionary<string,string> HtmlEntityToString 
			= new Dictionary<string,string>( StringComparer.InvariantCultureIgnoreCase )
			{
				{ "&quot;", "\"" }, { "&apos;", "'" }
			  , { "&lt;", "<" }, { "&gt;", ">" }, { "&nbsp;", " " }
			  // "&amp;" goes last, so the entity it reveals in "&amp;lt;" stays as text
			  , { "&amp;", "&" }
			};

		/// <summary>
		/// Substitutes <see cref="HtmlEntityToString"/> for html entities within <paramref name="str"/>.
		/// </summary>
		public static string SubstituteForHtmlEntities( string str )
		{
			// Replacement is ordinal and case-sensitive even though the check is not, so only
			// entities written exactly as the keys are replaced; "&AMP;" is found but left as is.
			foreach( var pair in HtmlEntityToString )
			{
				if( str.IndexOf( pair.Key, StringComparison.InvariantCultureIgnoreCase ) >= 0 )
				{
					str = str.Replace( pair.Key, pair.Value );
				}
			}
			return str;
		}

		/// <summary>
		/// Writes the specified file.
		/// </summary>
		/// <param name="fileName">file name.</param>
		/// <param name="text">contents.</param>
		/// <param name="append">whether to append or erase before writing.</param>
		/// <param name="encoding">character encoding for file (default is UTF-8).</param>
		/// <returns>file size on disk.</returns>
		public static int WriteFile( string fileName, string text, bool append = false, string encoding = "utf-8" )
		{
			// These asserts run only in debug builds; in release a null reaches the writer and is
			// caught below.
			Debug.Assert( fileName != null );
			Debug.Assert( text != null );
			int fileSize = 0;
			try
			{
				using( var sw = new StreamWriter( fileName, append, System.Text.Encoding.GetEncoding( encoding ) ) )
				{
					sw.Write( text );
					// This counts characters, not encoded bytes, so multi-byte characters make it
					// differ from the file size on disk.
					fileSize = text.Length;
				}
			}
			catch( Exception ex )
			{
				// Failures are only traced, and the caller then gets 0 back.
				Trace.WriteLine( string.Format( "Exception: {0}", ex.Message ) );
			}
			return fileSize;
		}

		/// <summary>
		/// Writes the specified file.
		/// </summary>
		/// <param name="fileName">file name.</param>
		/// <param name="data">contents (as byte array).</param>
		/// <param name="append">whether to append or erase before writing.</param>
		/// <returns>file size on disk.</returns>
		public static int WriteFile( string fileName, byte[] data, bool append = false )
		{
			Debug.Assert( fileName != null );
			Debug.Assert( data != null );
			int fileSize = 0;
			try
			{
				using( var fs = new FileStream( fileName, append ? FileMode.Append : FileMode.Create ) )
				using( var bw = new BinaryWriter( fs ) )
				{
					bw.Write( data );
					fileSize = data.Length;
				}
			}
			catch( Exception ex )
			{
				Trace.WriteLine( string.Format( "Exception: {0}", ex.Message ) );
			}
			return fileSize;
		}

		/// <summary>
		/// Extracts the contents within <paramref name="beginMarker"/> and <paramref name="endMarker"/>.
		/// </summary>
		/// <remarks>comparison is case insensitive and trims whitespace before returning.</remarks>
		public static string GetTextBetween( this string text, string beginMarker, string endMarker )
		{
			int endPos;
			return GetTextBetween( text, 0, beginMarker, endMarker, out endPos );
		}

		/// <summary>
		/// Extracts the contents within <paramref name="beginMarker"/> and <paramref name="endMarker"/>.
		/// </summary>
		/// <remarks>comparison is case insensitive and trims whitespace before returning.</remarks>
		public static string GetTextBetween( this string text, int beginPos, string beginMarker, string endMarker, out int endPos )
		{
			// If the begin marker is missing, endPos stays at the start position; if the end
			// marker is missing, it is -1.
			endPos = beginPos;
			beginPos = IgnoreCaseIndexOf( text, beginMarker, beginPos );
			if( beginPos < 0 )
				return null;
			// The search for the end marker starts after the begin marker, so an end marker that
			// overlaps the begin marker is not matched.
			beginPos += beginMarker.Length;
			endPos = IgnoreCaseIndexOf( text, endMarker, beginPos );
			if( endPos < 0 )
				return null;
			var enclosedText = text.Substring( beginPos, endPos - beginPos ).Trim();
			// endPos points just past the end marker so a caller can pass it back in as beginPos
			// to read the next block.
			endPos = endPos + endMarker.Length;
			return enclosedText;
		}

		/// <summary>
		/// Removes any html tags from <paramref name="str"/>.
		/// </summary>
		/// <param name="str">string from which to remove tags.</param>
		/// <returns>string without tags.</returns>
		public static string StripHtmlTags( this string str )
		{
			Debug.Assert( str != null );

			// Remove all HTML tags begin/end positions.
			int tagPos = -1;
			// Each pass removes the first remaining tag and searches again from the start of the
			// shortened string.
			while( ( tagPos = IgnoreCaseIndexOf( str, '<' ) ) >= 0 )
			{
				// Look for matched begin/end.  Note, this could be improved to validate
				// that on each '<' we are looking ahead correctly for our terminating '>'.
				// Currently, we assume that if we get into a nested substring that there
				// are no other '<' or '>' flags between the first '<' and the first '>'.
				// To fix this, we would need to do the look-ahead for each '<' to ensure
				// that we have a non-overlapping grouping.
				int nestingLevel = 0;
				bool stripped = false;
				int tagEndPos = tagPos;
				while( ++tagEndPos < str.Length )
				{
					var c = str[tagEndPos];
					if( c == '<' )
					{
						// Inner '<' characters before the first '>' are counted, and each such '<'
						// consumes one '>' before the tag is closed.
						++nestingLevel;
					}
					else if( c == '>' )
					{
						if( 0 == nestingLevel )
						{
							str = str.Remove( tagPos, tagEndPos - tagPos + 1 );
							stripped = true;
							break;
						}
						else if( 0 > nestingLevel )
						{
							break;
						}
						else
						{
							--nestingLevel;
						}
					}
				}
				// A '<' with no matching '>' drops it and all text after it.
				if( !stripped )
				{
					str = str.Substring( 0, tagPos );
				}
			}
			return str;
		}

		/// <summary>
		/// Strips html tag (including any text) from the specified string.
		/// </summary>
		public static string StripHtmlTag( this string str, string tag )
		{
			// The trailing space means only opening tags with attributes match, so "<tag>" without
			// attributes is not removed.
			string beginTag = "<" + tag + " ";
			string endTag = "</" + tag + ">";
			for( int pos = 0; ( pos = str.IndexOf( beginTag, pos ) ) >= 0; )
			{
				// Everything from the opening tag through the first closing tag after it is
				// removed, content included; with no closing tag, the rest of the string goes.
				int endPos = str.IndexOf( endTag, pos );
				if( endPos < 0 )
					endPos = str.Length;
				else
					endPos += endTag.Length;
				str = str.Remove( pos, endPos - pos );
			}
			return str;
		}

		/// <summary>
		/// Removes all partial html tags of the form <tag ...> from the specified string.
		/// </summary>
		public static string StripPartialHtmlTag( this string str, string tag )
		{
			// With no space after the tag name, "<b" also matches "<br" and "<body".
			string beginTag = "<" + tag;
			string endTag = ">";
			for( int pos = 0; ( pos = str.IndexOf( beginTag, pos ) ) >= 0; )
			{
				// Only the opening tag itself is removed; the enclosed text and any closing tag
				// stay.
				int endPos = str.IndexOf( endTag, pos );
				if( endPos < 0 )
					endPos = str.Length;
				else
					endPos += endTag.Length;
				str = str.Remove( pos, endPos - pos );
			}
			return str;
		}

		/// <summary>
		/// Extracts the list of header labels from the specified row in a table.
		/// </summary>
		public static IList<string> ParseHtmlTableHeaderRow( string data )
		{
			Debug.Assert( data != null );
			var headers = new List<string>();
			int pos = 0;
			int nextPos;
			// Header cells are returned as text with their markup stripped; data cells below keep
			// their markup.
			for( ; pos < data.Length && ( pos = IgnoreCaseIndexOf( data, "<th", pos ) ) >= 0; pos = nextPos )
			{
				nextPos = IgnoreCaseIndexOf( data, "</th>", pos );
				if( nextPos < 0 )
					nextPos = data.Length;
				else
					nextPos += "</th>".Length;
				var dataItem = StripHtmlTags( data.Substring( pos, nextPos - pos ) ).Trim();
				headers.Add( dataItem );
			}
			return headers;
		}

		/// <summary>
		/// Extracts the list of data in each column from the specified row in a table.
		/// </summary>
		public static IList<string> ParseHtmlTableRow( string data )
		{
			Debug.Assert( data != null );
			var results = new List<string>();
			int pos = 0;
			int nextPos;
			for( ; pos < data.Length && ( pos = IgnoreCaseIndexOf( data, "<td", pos ) ) >= 0; pos = nextPos )
			{
				nextPos = IgnoreCaseIndexOf( data, "</td>", pos );
				if( nextPos < 0 )
					nextPos = data.Length;
				else
					nextPos += "</td>".Length;
				// The whole "<td ...>...</td>" fragment is kept so callers can still read
				// attributes and links.
				results.Add( data.Substring( pos, nextPos - pos ) );
			}
			return results;
		}

		/// <summary>
		/// Gets the enum value with the specified label.  If the label isn't found, <paramref name="defaultValue"/> is returned.
		/// </summary>
		public static T ParseEnum<T>( this string str, T defaultValue )
		{
			Debug.Assert( str != null );
			T result = defaultValue;
			if( str != null )
			{
				// IsDefined is case-sensitive and rejects numeric strings, so "home" does not
				// match "Home" and any other label gives defaultValue.
				if( Enum.IsDefined( typeof( T ), str ) )
				{
					result = (T) Enum.Parse( typeof( T ), str );
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a copy of the specified string with all whitespace characters removed.
		/// </summary>
		public static string RemoveWhitespace( this string str )
		{
			Debug.Assert( str != null );
			string resultStr = null;
			if( str != null )
			{
				var sb = new StringBuilder();
				foreach( char c in str )
				{
					if( !char.IsWhiteSpace( c ) )
						sb.Append( c );
				}
				resultStr = sb.ToString();
			}
			return resultStr;
		}

		/// <summary>
		/// Computes age based on the specified date.
		/// </summary>
		/// <param name="birthDate">date of birth.</param>
		/// <param name="asOf">as of date for the calculation.</param>
		public static int Age( DateTime birthDate, DateTime asOf )
		{
			// Compute number of years.
			int age = asOf.Year - birthDate.Year;

			// If birthday has already occurred on this year:
			// use previous whole number decremented if necessary
			// Otherwise, return zero.
			if( age > 0 )
			{
				// The boolean converts to 1 when this year's birthday is still ahead, and to 0
				// when it has passed or is today.
				age -= System.Convert.ToInt32( ( asOf.Date < birthDate.Date.AddYears( age ) ) );
			}
			else
			{
				// An asOf date in the same calendar year as the birth date, or earlier, always
				// yields 0.
				age = 0;
			}
			return age;
		}

		/// <summary>
		/// Deletes the specified file and optionally any parent directories that become empty as a result of the
		/// file deletion until the specified parent directory.
		/// </summary>
		/// <remarks>
		/// This is useful for cache cleanup when you want to remove all files based on some specific modification
		/// criteria.
		/// </remarks>
		public static bool DeleteFileAndNonEmptyParentDirectories( string fileName, string stopAtDir )
		{
			Debug.Assert( fileName != null );
			Debug.Assert( stopAtDir != null );
			bool result = false;
			// The full path makes the directory walk and the comparison with stopAtDir work for
			// relative names.
			fileName = ( new FileInfo( fileName ) ).FullName;
			if( File.Exists( fileName ) )
			{
				File.Delete( fileName );
				var parentDirectory = new DirectoryInfo( Path.GetDirectoryName( fileName ) );
				// The walk stops at stopAtDir, which is never deleted, at the first directory that
				// is not empty, or at the root.
				while(    parentDirectory != null 
					   && string.Compare( parentDirectory.FullName, new DirectoryInfo( stopAtDir ).FullName, true ) != 0
					   && parentDirectory.GetDirectories().Length == 0 
					   && parentDirectory.GetFiles().Length == 0 
					   && 0 == parentDirectory.GetFileSystemInfos().Length )
				{
					// The parent is taken before the delete because the directory is gone
					// afterward.
					var savedDirInfo = parentDirectory.Parent;
					Directory.Delete( parentDirectory.FullName );
					parentDirectory = savedDirInfo;
				}
				result = !File.Exists( fileName );
			}
			return result;
		}

		/// <summary>
		/// Removes from str all enclosed strings where left and right are delimiters
		/// (case-insensitive) until no matches remain.
		/// </summary>
		public static string RepeatRemoveBetween( this string str, string left, string right )
		{
			Debug.Assert( str != null );
			Debug.Assert( left != null );
			Debug.Assert( right != null );
			int pos = 0;
			// Each pass removes from the first left delimiter through the next right delimiter,
			// delimiters included; an unmatched left delimiter removes the rest of the string.
			while( str.Length > 0 && ( pos = IgnoreCaseIndexOf( str, left ) ) >= 0 )
			{
				int nextPos = IgnoreCaseIndexOf( str, right, pos );
				if( nextPos < 0 )
					nextPos = str.Length;
				else
					nextPos += right.Length;
				str = str.Remove( pos, nextPos - pos );
			}
			return str;
		}

		/// <summary>
		/// Joins a collection of items into a string with optional separator.
		/// </summary>
		/// <param name="values">collection to combine.</param>
		/// <param name="separator">string separator (default is empty string).</param>
		/// <returns>a single string.</returns>
		public static string Join( this IEnumerable<string> values, string separator = "" )
		{
			return string.Join( separator, values.ToArray() );
		}


		/// <summary>
		/// Removes all diacritics from a character.
		/// </summary>
		/// <param name="ch">input character (with diacritics)</param>
		/// <returns>a character with all non-base components removed.</returns>
		public static char RemoveDiacritics( char ch )
		{
			// Taking [0] relies on one character in giving at least one character out; a lone
			// combining mark would come back empty.
			return RemoveDiacritics( ch.ToString() )[ 0 ];
		}


		/// <summary>
		/// Removes all diacritics from a string.
		/// </summary>
		/// <param name="text">input text (may or may not have diacritics)</param>
		/// <returns>a new string (if necessary) with all non-base components removed.</returns>
		public static string RemoveDiacritics( this string text )
		{
			Debug.Assert( text != null );
			string retval = null;
			if( text != null )
			{
				var sb = new StringBuilder();
				// Deconstruct input text into one normal part plus a trailing sequence of components and search
				// for each deconstructed character to see if there are any glyphs that are part of the set
				// of "decorations" (i.e., non-spacing characters).  If so, don't add to the result.
				var letters = text.Normalize( NormalizationForm.FormD );
				foreach( var letter in letters )
				{
					var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory( letter );
					if( unicodeCategory != UnicodeCategory.NonSpacingMark )
					{
						sb.Append( letter );
					}
				}
				// Normalize form C constructs a single character for the normal part along with possibly
				// one or more addition combining glyphs if encountered.
				retval = sb.ToString().Normalize( NormalizationForm.FormC );
			}
			return retval;
		}

		/// <summary>
		/// Determines whether specified string contains any diacritics.
		/// </summary>
		public static bool ContainsDiacritics( this string input )
		{
			Debug.Assert( input != null );
			bool retval = false;
			if( input != null )
			{
				retval = input != RemoveDiacritics( input );
			}
			return retval;
		}

		/// <summary>
		/// Returns the index at which a diacritic occurs in the specified string (or -1 if not found).
		/// </summary>
		public static int IndexOfDiacritic( this string input )
		{
			Debug.Assert( input != null );
			int retval = -1;
			if( input != null )
			{
				var filtered = RemoveDiacritics( input );
				// The comparison is position by position, so it depends on the filtered string
				// keeping the same length as the input.
				for( int i = 0; i < input.Length; ++i )
				{
					if( input[ i ] != filtered[ i ] )
					{
						retval = i;
						break;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Adds distinct collection of batting stats into a single running total.
		/// </summary>
		/// <param name="battingStats">collection of batting stats.</param>
		/// <returns>stats total.</returns>
		public static BattingStats Sum( this IEnumerable<BattingStats> battingStats )
		{
			Debug.Assert( battingStats != null );
			return BattingStats.Sum(battingStats);
		}

		/// <summary>
		/// Adds distinct collection of pitching stats into a single running total.
		/// </summary>
		/// <param name="pitchingStats">collection of pitching stats.</param>
		/// <returns>stats total.</returns>
		public static PitchingStats Sum( this IEnumerable<PitchingStats> pitchingStats )
		{
			Debug.Assert( pitchingStats != null );
			return PitchingStats.Sum(pitchingStats);
		}

		/// <summary>
		/// Adds distinct collection of fielding stats into a single running total.
		/// </summary>
		/// <param name="fieldingStats">collection of fielding stats.</param>
		/// <returns>stats total.</returns>
		public static FieldingStats Sum( this IEnumerable<FieldingStats> fieldingStats )
		{
			Debug.Assert( fieldingStats != null );
			return FieldingStats.Sum(fieldingStats);
		}

		/// <summary>
		/// Normalizes html line endings to '\n' from '\r\n' or '\r'.
		/// </summary>
		public static string NormalizeLineEndings( this string text )
		{
			Debug.Assert( text != null );
			var result = new StringBuilder( text );
			// "\r\n" is replaced first so that it becomes one "\n" rather than two.
			result.Replace( "\r\n", "\n" );
			result.Replace( "\n\r", "\n" );
			result.Replace( "\r", "\n" );
			return result.ToString();
		}

		/// <summary>
		/// Removes the specified prefix from string (case-insensitive match).
		/// </summary>
		public static string RemovePrefixIgnoringCase( this string text, string prefix )
		{
			Debug.Assert( text != null );
			Debug.Assert( prefix != null );
			// The returned text keeps its own case; only the matched prefix length is dropped.
			return text.StartsWith( prefix, StringComparison.OrdinalIgnoreCase ) ? text.Substring( prefix.Length ) : text;
		}


		/// <summary>
		/// Determines whether the string is a valid date.
		/// </summary>
		/// <param name="str">the string.</param>
		/// <returns><c>true</c> if yes, <c>false</c> if not.</returns>
		public static bool IsValidDateString( this string str )
		{
			Debug.Assert( str != null );
			DateTime dt;
			// Parsing uses the current culture, so the same string can pass on one machine and
			// fail on another.
			return DateTime.TryParse( str, out dt );
		}

		/// <summary>
		/// Determines whether the string is a valid integer.
		/// </summary>
		/// <param name="str">the string.</param>
		/// <returns><c>true</c> if yes, <c>false</c> if not.</returns>
		public static bool IsValidIntString( this string str )
		{
			Debug.Assert( str != null );
			int i;
			return int.TryParse( str, out i );
		}

		/// <summary>
		/// Copies properties of <paramref name="source"/> to <paramref name="destination"/>, potentially partial
		/// subclass.
		/// </summary>
		public static void CopyPropertiesFrom( this object destination, object source )
		{
			// The arguments are swapped so that both extension forms share one implementation.
			CopyPropertiesTo( source, destination );
		}


		/// <summary>
		/// Copies properties of <paramref name="source"/> to <paramref name="destination"/>, of the same
		/// type or a subclass.
		/// </summary>
		public static void CopyPropertiesTo( this object source, object destination )
		{
			// If either the source, or destination is null, throw
			if( source == null || destination == null )
				throw new Exception( "Source or/and Destination Objects are null" );

			// Getting the Types of the objects
			Type typeDest = destination.GetType();
			Type typeSrc = source.GetType();

			// Iterate the Properties of the source instance and  
			// populate their destination counterparts  
			PropertyInfo[] srcProps = typeSrc.GetProperties();
			foreach( PropertyInfo srcProp in srcProps )
			{
				PropertyInfo targetProperty = null;
				if( !srcProp.CanRead )
				{
					continue;
				}
				else if(    typeSrc.IsAssignableFrom( typeDest ) && null != ( targetProperty = typeDest.GetProperty( srcProp.Name ) ) 
						 && targetProperty.CanWrite && ( targetProperty.GetSetMethod( true ) == null || !targetProperty.GetSetMethod( true ).IsPrivate ) 
						 && ( targetProperty.GetSetMethod( true ).Attributes & MethodAttributes.Static ) == 0 
						 && targetProperty.PropertyType.IsAssignableFrom( srcProp.PropertyType ) 
						 && ( targetProperty.PropertyType.IsValueType || null != srcProp.GetValue( source, null ) ) )
				{
					targetProperty.SetValue( destination, srcProp.GetValue( source, null ), null );
				}
			}
		}

		/// <summary>
		/// Copies properties of <paramref name="source"/> to <paramref name="destination"/>, assuming
		/// compatible types AND with overwrite of existing with non-null data.
		/// </summary>
		public static void CopyPropertiesOverNullProperties( this object source, object destination )
		{
			if( source == null || destination == null )
				throw new Exception( "Source or/and Destination Objects are null" );

			Type typeDest = destination.GetType();
			Type typeSrc = source.GetType();

			// Iterate the Properties of the source instance and  
			// populate their destination counterparts  
			PropertyInfo[] srcProps = typeSrc.GetProperties();
			foreach( PropertyInfo srcProp in srcProps )
			{
				PropertyInfo targetProperty = null;
				if( !srcProp.CanRead )
				{
					continue;
				}
				else if(    typeSrc == typeDest && null != ( targetProperty = typeDest.GetProperty( srcProp.Name ) ) 
						 && targetProperty.CanWrite && ( targetProperty.GetSetMethod( true ) == null || !targetProperty.GetSetMethod( true ).IsPrivate ) 
						 && ( targetProperty.GetSetMethod( true ).Attributes & MethodAttributes.Static ) == 0 
						 && targetProperty.PropertyType.IsAssignableFrom( srcProp.PropertyType ) 
						 && ( targetProperty.PropertyType.IsValueType || null != srcProp.GetValue( source, null ) ) 
						 && ( targetProperty.PropertyType.IsValueType || null == targetProperty.GetValue( destination, null ) ) )
				{
					targetProperty.SetValue( destination, srcProp.GetValue( source, null ), null );
				}
			}
		}


		/// <summary>
		/// Fixes up numeric ordinals, since there is no known library to do this.
		/// </summary>
		/// <remarks>This could be very smart, but it's not, and so it's limited to the number of
		/// replacement strings that I can imagine given adolescence.  You might think this
		/// is terrible, but it works and that is sufficient.</remarks>
		public static string FixOrdinals( string str )
		{
			Debug.Assert( str != null );
			var result = str;
			if( result != null )
			{
				foreach( var pair in ordinalFixes )
				{
					// Scan for all matching instances of the string.
					for( int pos = -1; ( pos = IgnoreCaseIndexOf( result, pair.Key, pos + 1 ) ) >= 0; )
					{
						// If they are not preceded by a digit, replace it.
						if( pos == 0 || !char.IsDigit( result[ pos - 1 ] ) )
						{
							result = result.Remove( pos, pair.Key.Length ).Insert( pos, pair.Value );
						}
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Tells if any character in string is whitespace.
		/// </summary>
		/// <param name="str">target test string.</param>
		/// <returns>yes or no.</returns>
		public static bool ContainsWhitespace( this string str )
		{
			Debug.Assert( str != null );
			return str != null && str.Any( c => char.IsWhiteSpace( c ) );
		}

		
		/// <summary>
		/// Creates a new string like the original with the specified character replacing
		/// the character at the specified position.
		/// </summary>
		/// <param name="str">target string.</param>
		/// <param name="pos">char position.</param>
		/// <param name="c">replacement character.</param>
		/// <returns>new copy of the target string with new character at position.</returns>
		public static string ReplaceChar( this string str, int pos, char c )
		{
			string result = null;
			// A position out of range, or a null string, returns null rather than throwing.
			if( str != null && pos >= 0 && pos < str.Length )
			{
				var sb = new StringBuilder( str );
				sb[ pos ] = c;
				result = sb.ToString();
			}
			return result;
		}

		
		/// <summary>
		/// Replaces whitespace with specific characters within the specified range.
		/// </summary>
		/// <param name="str">target string.</param>
		/// <param name="c">the replacement character.</param>
		/// <param name="pos">the position in the target string.</param>
		/// <param name="count">the number of whitespace characters to replace.</param>
		/// <returns>the new string with replacement characters.</returns>
		public static string ReplaceWhitespace( this string str, char c, int pos, int count )
		{
			string result = null;
			// The whole range must fit inside the string; for example pos 3 and count 2 need
			// Length of at least 5. With count 0 an unchanged copy comes back.
			if( str != null && pos >= 0 && pos + count - 1 < str.Length )
			{
				var sb = new StringBuilder( str );
				for( int i = pos; i < pos + count; ++i )
				{
					if( char.IsWhiteSpace( sb[ i ] ) )
					{
						sb[ i ] = c;
					}
				}
				result = sb.ToString();
			}
			return result;
		}


		/// <summary>
		/// Replaces whitespace with specific characters starting at the specified position and
		/// continuing to the end of the string.
		/// </summary>
		/// <param name="str">target string.</param>
		/// <param name="c">the replacement character.</param>
		/// <param name="pos">the position in the target string.</param>
		/// <returns>the new string with replacement characters.</returns>
		public static string ReplaceWhitespace( this string str, char c, int pos )
		{
			// With pos equal to Length this replaces nothing and returns a copy.
			return ReplaceWhitespace( str, c, pos, str.Length - pos );
		}


		/// <summary>
		/// Replaces whitespace with the specific character from the beginning until the 
		/// end of the target string.
		/// </summary>
		public static string ReplaceWhitespace( this string str, char c )
		{
			return ReplaceWhitespace( str, c, 0, str.Length );
		}


		/// <summary>
		/// Replaces all cases of the old value in the source string with the new value.  This
		/// is different from the 'String.Replace' method in that it repeats until the old
		/// value is no longer found in the source.
		/// </summary>
		/// <param name="str">target string.</param>
		/// <param name="oldValue">matching string to replace.</param>
		/// <param name="newValue">replacement string.</param>
		/// <returns>result with all replacements.</returns>
		/// <remarks>because we want this behavior where oldValue no longer occurred in
		/// newValue, all comparisons are case-sensitive and exact.</remarks>
		public static string RepeatReplace( this string str, string oldValue, string newValue )
		{
			// Requiring that newValue not contain oldValue is what lets the loop below end; for
			// example, replacing "a" with "aa" would never finish.
			if(    str != null && !string.IsNullOrEmpty( oldValue ) 
				&& ( newValue == null || !newValue.Contains( oldValue ) ) && newValue != oldValue )
			{
				// A null newValue means deleting every occurrence.
				if( newValue == null )
					newValue = string.Empty;
				// The loop repeats because one pass can form new matches; for example, "a    b"
				// with "  " to " " needs two passes to reach "a b".
				while( str.Contains( oldValue ) )
					str = str.Replace( oldValue, newValue );
			}
			return str;
		}  // RepeatReplace()


		/// <summary>
		/// Normalizes the whitespace in a target string.
		/// </summary>
		/// <param name="str">target string.</param>
		/// <returns>result with normalized whitespace.</returns>
		public static string NormalizeWhitespace( this string str )
		{
			return ReplaceWhitespace( str, ' ' );
		}


		/// <summary>
		/// Normalizes the whitespace in a target string.
		/// </summary>
		/// <param name="str">target string.</param>
		/// <returns>result with normalized whitespace.</returns>
		public static string SquishWhitespace( this string str )
		{
			// Trimming first and turning every kind of whitespace into spaces lets one rule
			// collapse runs; for example, " a \t\t b " becomes "a b".
			return RepeatReplace( NormalizeWhitespace( str.Trim() ), "  ", " " );
		}
		
		
		/// <summary>
		/// Computes the string index of the specified substring (case-insensitive).
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="substring">The substring.</param>
		/// <returns>index of substring else -1.</returns>
		public static int IgnoreCaseIndexOf( this string str, string substring )
		{
			return str.IndexOf( substring, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the string index of the specified substring  (case-insensitive) starting at the
		/// specified start index and continuing to the end of the string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="substring">The substring.</param>
		/// <param name="startIndex">Start index.</param>
		/// <returns>index of substring else -1.</returns>
		public static int IgnoreCaseIndexOf( this string str, string substring, int startIndex )
		{
			return str.IndexOf( substring, startIndex, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the string index of the specified substring  (case-insensitive) starting at the
		/// specified start index and continuing for the specified length.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="substring">The substring.</param>
		/// <param name="startIndex">Start index.</param>
		/// <param name="count">maximum number of characters to consider.</param>
		/// <returns>index of substring else -1.</returns>
		public static int IgnoreCaseIndexOf( this string str, string substring, int startIndex, int count )
		{
			return str.IndexOf( substring, startIndex, count, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the string index of the specified character  (case-insensitive).
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="chr">The character.</param>
		/// <returns>index of character else -1.</returns>
		public static int IgnoreCaseIndexOf( this string str, char chr )
		{
			// The string overload is used so that the culture-aware case-insensitive comparison
			// also applies to a single character.
			return str.IndexOf( chr.ToString(), StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the string index of the specified character  (case-insensitive) starting at the
		/// specified start index and continuing to the end of the string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="chr">The character.</param>
		/// <param name="startIndex">Start index.</param>
		/// <returns>index of character else -1.</returns>
		public static int IgnoreCaseIndexOf( this string str, char chr, int startIndex )
		{
			return str.IndexOf( chr.ToString(), startIndex, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the string index of the specified character  (case-insensitive) starting at the
		/// specified start index and continuing for the specified length.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="chr">The character.</param>
		/// <param name="startIndex">Start index.</param>
		/// <param name="count">maximum number of characters to consider.</param>
		/// <returns>index of character else -1.</returns>
		public static int IgnoreCaseIndexOf( this string str, char chr, int startIndex, int count )
		{
			return str.IndexOf( chr.ToString(), startIndex, count, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the last string index of the specified substring (case-insensitive).
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="substring">The substring.</param>
		/// <returns>last index of substring else -1.</returns>
		public static int IgnoreCaseLastIndexOf( this string str, string substring )
		{
			return str.LastIndexOf( substring, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the last string index of the specified substring  (case-insensitive) starting at the
		/// specified start index and continuing to the end of the string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="substring">The substring.</param>
		/// <param name="startIndex">Start index.</param>
		/// <returns>last index of substring else -1.</returns>
		public static int IgnoreCaseLastIndexOf( this string str, string substring, int startIndex )
		{
			return str.LastIndexOf( substring, startIndex, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the last string index of the specified substring  (case-insensitive) starting at the
		/// specified start index and for the specified number of characters.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="substring">The substring.</param>
		/// <param name="startIndex">Start index.</param>
		/// <param name="count">count.</param>
		/// <returns>last index of substring else -1.</returns>
		public static int IgnoreCaseLastIndexOf( this string str, string substring, int startIndex, int count )
		{
			return str.LastIndexOf( substring, startIndex, count, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the last string index of the specified character  (case-insensitive).
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="chr">The character.</param>
		/// <returns>last index of character else -1.</returns>
		public static int IgnoreCaseLastIndexOf( this string str, char chr )
		{
			return str.LastIndexOf( chr.ToString(), StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the last string index of the specified character  (case-insensitive) starting at the
		/// specified start index and continuing to the end of the string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="chr">The character.</param>
		/// <param name="startIndex">Start index.</param>
		/// <returns>last index of character else -1.</returns>
		public static int IgnoreCaseLastIndexOf( this string str, char chr, int startIndex )
		{
			return str.LastIndexOf( chr.ToString(), startIndex, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Computes the last string index of the specified character  (case-insensitive) starting at the
		/// specified start index and for the specified number of characters.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="chr">The character.</param>
		/// <param name="startIndex">Start index.</param>
		/// <param name="count">count.</param>
		/// <returns>last index of character else -1.</returns>
		public static int IgnoreCaseLastIndexOf( this string str, char chr, int startIndex, int count )
		{
			return str.LastIndexOf( chr.ToString(), startIndex, count, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Tests if this string starts with a letter.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>yes or no.</returns>
		public static bool StartsWithLetter( this string str )
		{
			return str != null && str.Any() && char.IsLetter( str[ 0 ] );
		}

		
		/// <summary>
		/// Tests if this string starts with a letter and that letter is upper-case.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>yes or no.</returns>
		public static bool StartsWithUpperCaseLetter( this string str )
		{
			return StartsWithLetter( str ) && char.IsUpper( str[ 0 ] );
		}

		
		/// <summary>
		/// Scans for first letter in string deferring digits and symbols.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>the position of the first letter or -1 if not found.</returns>
		public static int IndexOfLetter( this string str )
		{
			int pos = -1;
			if( !string.IsNullOrEmpty( str ) )
			{
				for( int i = 0; i < str.Length; ++i )
				{
					if( char.IsLetter( str[ i ] ) )
					{
						pos = i;
						break;
					}
				}
			}
			return pos;
		}

		
		/// <summary>
		/// Capitalizes the first letter in the string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>new string with first letter processed.</returns>
		public static string CapitalizeFirstLetter( this string str )
		{
			var result = str;
			if( !string.IsNullOrEmpty( result ) )
			{
				int pos = IndexOfLetter( result );
				if( pos >= 0 )
				{
					char c = result[ pos ];
					if( char.IsLower( c ) )
					{
						result = result.Substring( 0, pos ) + char.ToUpperInvariant( c ) + result.Substring( pos + 1 );
					}
				}
			}
			return result;
		}

		
		/// <summary>
		/// Gets the set of ranges in source collection.
		/// </summary>
		public static IEnumerable<Tuple<int, int>> GetRanges( this IEnumerable<int> source )
		{
			// For example, {1, 2, 3, 5, 6, 9} gives (1,3), (5,6), (9,9).
			return GetRanges( source, x => x + 1 );
		}

		
		/// <summary>
		/// Gets the set of ranges in source collection based on the specified method of
		/// getting the next in sequence (defaults to x + 1 for integer).
		/// </summary>
		public static IEnumerable<Tuple<T, T>> GetRanges<T>( this IEnumerable<T> source, Func<T, T> getNext )
		{
			// The source is enumerated more than once here (Any, First and Skip), so a sequence
			// that can only be read once, or changes between reads, gives inconsistent results.
			if( source != null && source.Any() )
			{
				var first = source.First();
				var group = first;
				var nextExpected = getNext( first );
				using( var e = source.Skip( 1 ).GetEnumerator() )
				{
					while( e.MoveNext() )
					{
						var val = e.Current;
						// Any value that is not the expected next one closes the current run,
						// including a repeat or a step backward.
						if( !val.Equals( nextExpected ) )
						{
							yield return Tuple.Create( first, group );
							first = val;
						}
						group = val;
						nextExpected = getNext( val );
					}
				}
				yield return Tuple.Create( first, group );
			}
			yield break;
		}

		
		/// <summary>
		/// Checks to see if the collection is null or empty before converting
		/// to List.
		/// </summary>
		public static List<T> NullIfEmpty<T>( this IEnumerable<T> items )
		{
			// An empty sequence becomes null instead of an empty list, so callers can test for
			// "nothing" with one null check.
			return items != null && items.Any() ? items.ToList() : null;
		}


		/// <summary>
		/// Determines whether this string is equal to another string, ignoring case.
		/// </summary>
		public static bool IgnoreCaseEquals( this string str, string other )
		{
			return str == null ? other == null : other != null && str.Equals( other, StringComparison.InvariantCultureIgnoreCase );
		}

		
		/// <summary>
		/// Determines whether this string contains the specified substring, ignoring case.
		/// </summary>
		public static bool IgnoreCaseContains( this string str, string substr )
		{
			return str != null && str.IndexOf( substr, StringComparison.InvariantCultureIgnoreCase ) >= 0;
		}

		
		/// <summary>
		/// Determines whether this string starts with the specified substring, ignoring case.
		/// </summary>
		public static bool IgnoreCaseStartsWith( this string str, string substr )
		{
			return str != null && str.StartsWith( substr, StringComparison.InvariantCultureIgnoreCase );
		}


		/// <summary>
		/// Determines whether this string ends with the specified substring, ignoring case.
		/// </summary>
		public static bool IgnoreCaseEndsWith( this string str, string substr )
		{
			return str != null && str.EndsWith( substr, StringComparison.InvariantCultureIgnoreCase );
		}


		/// <summary>
		/// Scans for the next numeric digit within the string.
		/// </summary>
		/// <param name="str">string in which to find digits.</param>
		/// <param name="pos">starting position.</param>
		/// <returns>index of next digit in string (-1 if none).</returns>
		public static int FindDigit( this string str, int pos )
		{
			int result = -1;
			// A negative or out-of-range start position returns -1 instead of throwing.
			for( int i = pos; result < 0 && i >= 0 && i < str.Length; ++i )
			{
				if( char.IsDigit( str[ i ] ) )
				{
					result = i;
				}
			}
			return result;
		}


		/// <summary>
		/// Counts the number of times in which the specified flag appears in the string.
		/// </summary>
		/// <param name="str">target string to evaluate.</param>
		/// <param name="flag">counting flag.</param>
		/// <returns>number of times flag is found.</returns>
		public static int CountOf( this string str, string flag )
		{
			int result = 0;
			if( !string.IsNullOrEmpty( str ) && !string.IsNullOrEmpty( flag ) )
			{
				int pos = -1;
				// Searching restarts one past the previous match, so overlapping matches are
				// counted; for example, "aaa" contains "aa" twice.
				while( ( pos = str.IndexOf( flag, pos + 1 ) ) >= 0 )
				{
					++result;
				}
			}
			return result;
		}


		/// <summary>
		/// Gets the url in string such that the url ends with the <paramref name="name"/>.
		/// </summary>
		/// <param name="html">string containing html hyperlink.</param>
		/// <param name="name">name in hyperlink body.</param>
		/// <returns>url matching the specified name.</returns>
		public static string GetUrl( string html, string name )
		{
			string url = null;
			if( !string.IsNullOrEmpty( html ) )
			{
				// An empty name selects the last "<a" in the whole string.
				int pos = string.IsNullOrEmpty( name ) ? html.Length : html.IndexOf( name );
				int urlStartPos = pos >= 0 ? html.LastIndexOf( "<a", pos ) : -1;
				int urlEndPos = urlStartPos >= 0 ? html.IndexOf( "</a>", urlStartPos + 1 ) : -1;
				if( urlStartPos >= 0 && urlEndPos >= 0 )
				{
					// The URL is taken as the first double-quoted value after "<a", whatever
					// attribute it belongs to; unquoted href values are not found.
					urlStartPos = html.IndexOf( "\"", urlStartPos + 1 );
					urlEndPos = urlStartPos >= 0 ? html.IndexOf( "\"", urlStartPos + 1 ) : -1;
					if( urlStartPos >= 0 && urlEndPos >= 0 )
					{
						url = html.Substring( urlStartPos + 1, urlEndPos - urlStartPos - 1 );
					}
				}
			}
			return url;
		}


		/// <summary>
		/// Scans for the next non-whitespace within the string.
		/// </summary>
		/// <param name="str">string in which to find optional whitespace.</param>
		/// <param name="pos">starting position.</param>
		/// <returns>index of next non-whitespace character in string (-1 if none).</returns>
		public static int SkipWhitespace( string str, int pos )
		{
			int result = -1;
			for( int i = pos; result < 0 && i >= 0 && i < str.Length; ++i )
			{
				if( !char.IsWhiteSpace( str[ i ] ) )
				{
					result = i;
				}
			}
			return result;
		}


		/// <summary>
		/// Scans for the next whitespace within the string.
		/// </summary>
		/// <param name="str">string in which to find optional non-whitespace.</param>
		/// <param name="pos">starting position.</param>
		/// <returns>index of next whitespace character in string (-1 if none).</returns>
		public static int SkipNonWhitespace( string str, int pos )
		{
			int result = -1;
			for( int i = pos; result < 0 && i >= 0 && i < str.Length; ++i )
			{
				if( char.IsWhiteSpace( str[ i ] ) )
				{
					result = i;
				}
			}
			return result;
		}

		/// <summary>
		/// -1 lies outside the defined DayNight values, so it can mark "not known" without taking a
		/// real value.
		/// </summary>
		public const Utils.DayNight InvalidDayNight = (Utils.DayNight) (-1);

		public enum DayNight
		{
			Day = 0,
			Night = 1
		};

		/// <summary>
		/// Month enum based on calendar year.
		/// </summary>
		public enum Month
		{
			  January = 1
			, February = 2
			, March = 3
			, April = 4
			, May = 5
			, June = 6
			, July = 7
			, August = 8
			, September = 9
			, October = 10
			, November = 11
			, December = 12
		};

		public const string RetrosheetRoot = "http://www.retrosheet.org/boxesetc/";
		public const string QuaviTorHistoryRoot = @"F:\www.QuaviTor.com\writecache\history\";

		private const string Space = " ";
		private const int Zero = 0;
		private const int One = 1;
		private const int Two = 2;
		private const int Ten = 10;
		private const int Twenty = 20;
		private const int OneHundred = 100;
		private const int OneThousand = 1000;
		private const int OneMillion = 1000000;
		private const int OneBillion = 1000000000;

		/// <summary>
		/// Text alignment choice for html tables, TableHeader, and TableDatum.
		/// </summary>
		public enum Alignment
		{
			  Left = 0
			, Right = 1
			, Center = 2
		};

		/// <summary>
		/// Html colors used for tables.
		/// </summary>
		public enum Color
		{
			  White = 0xFFFFFF
			, Black = 0x000000
			, DarkGray = 0xCFCFCF
			, LightGray = 0xEFEFEF
			, Brick = 0x933333
			, Sand = 0xFFF8DC
		};

		/// <summary>
		/// Gets html color-code string corresponding to a color.
		/// </summary>
		/// <param name="color">the specified color.</param>
		/// <returns>color code for the specified color.</returns>
		public static string HtmlColor( Color color )
		{
			// Padding to six hex digits keeps leading zeros; for example, Black gives "#000000"
			// and Brick gives "#933333".
			return "#" + ( (int) color ).ToString( "x6" );
		}


		/// <summary>
		/// Map from numeric ordinals to their word forms.
		/// </summary>
		private static Dictionary<string, string> ordinalFixes
			= new Dictionary<string, string>
			  {
				{ "1st", "first" },
				{ "2nd", "second" },
				{ "3rd", "third" },
				{ "4th", "fourth" },
				{ "5th", "fifth" },
				{ "6th", "sixth" },
				{ "7th", "seventh" },
				{ "8th", "eighth" },
				{ "9th", "ninth" },
				{ "10th", "tenth" }
			  };


		private static readonly string _nl = Environment.NewLine;

		public static void ForEach<T>( this IEnumerable<T> collection, Action<T> action )
        {
            foreach ( T item in collection )
            {
                action.Invoke( item );
            }
        }

        public static int IndexOf<T>( this IEnumerable<T> collection, T value ) where T : IEquatable<T>
        {
            int retval = -1;
			int i = -1;
            foreach ( T item in collection )
            {
				++i;
                if ( item.Equals( value ) )
                {
                    retval = i;
                    break;
                }
            }
            return retval;
        }

		private static bool IsCertificateValid(object sender, 
		                                       X509Certificate certificate, X509Chain chain, 
		                                       SslPolicyErrors policyErrors) 
		{ 
			// Only certificates with no policy errors are accepted.
			return policyErrors == SslPolicyErrors.None;
		}

		static Utils()
		{
			// These are ServicePointManager settings, so they apply to every web request in the
			// process, not just those made here.
			ServicePointManager.ServerCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback + IsCertificateValid;
			ServicePointManager.Expect100Continue = true;
			// Assigning Tls12 alone replaces any other protocols that were allowed.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
		}

		/// <summary>
		/// Counts the possibly empty, inclusive range of indexes defined by lowValue and highValue.
		/// </summary>
		/// <param name="indexLow">index value at low end.</param>
		/// <param name="indexHigh">index value at high end.</param>
		/// <returns>number of indexes defined by the range; at least 0 (must not be negative).</returns>
		/// <remarks>Use this function to construct indexes when you don't want surprises like reversed
		/// indices.</remarks>
		public static int Count( int indexLow, int indexHigh )
		{
			// For example, Count(3, 5) is 3 and Count(5, 3) is 0 rather than -1.
			return Math.Max( 0, indexHigh - indexLow + 1 );
		}


		/// <summary>
		/// Converts a string to lower case at a specific position with length.
		/// </summary>
		/// <param name="str">string to convert.</param>
		/// <param name="pos">position to start conversion.</param>
		/// <param name="count">number of characters to convert.</param>
		/// <returns>string with lower-case characters as indicated or null if parameters are bad.</returns>
		public static string ToLower( this string str, int pos, int count )
		{
			string result = null;
			if( str != null && pos >= 0 && pos + count - 1 < str.Length )
			{
				var sb = new StringBuilder( str );
				for( int i = pos; i < pos + count; ++i )
					sb[ i ] = char.ToLower( sb[ i ] );
				result = sb.ToString();
			}
			return result;
		}


		/// <summary>
		/// Converts a string to upper case at a specific position with length.
		/// </summary>
		/// <param name="str">string to convert.</param>
		/// <param name="pos">position to start conversion.</param>
		/// <param name="count">number of characters to convert.</param>
		/// <returns>string with upper-case characters as indicated or null if parameters are bad.</returns>
		public static string ToUpper( this string str, int pos, int count )
		{
			string result = null;
			if( str != null && pos >= 0 && pos + count - 1 < str.Length )
			{
				var sb = new StringBuilder( str );
				for( int i = pos; i < pos + count; ++i )
					sb[ i ] = char.ToUpper( sb[ i ] );
				result = sb.ToString();
			}
			return result;
		}


		/// <summary>
		/// Inserts spaces before captitals for enhanced readability (e.g., captions).
		/// </summary>
		/// <param name="str">string to convert.</param>
		/// <returns>string with spaces before capital letters.</returns>
		public static string InsertSpacesBeforeCaptals( this string str )
		{
			string result = null;
			if( str != null )
			{
				var sb = new StringBuilder( str );
				// Going backward means each insert shifts only characters that were already
				// visited. Index 0 is skipped so there is no leading space; for example,
				// "HomeRuns" becomes "Home Runs".
				for( int i = sb.Length - 1; i > 0; --i )
					if( char.IsUpper( sb[ i ] ) )
						sb.Insert( i, ' ' );
				result = sb.ToString();
			}
			return result;
		}

		/// <summary>
		/// Finds whitespace starting at the beginning of the string.
		/// </summary>
		/// <returns>position of whitespace, else -1.</returns>
		public static int FindWhitespace( this string str )
		{
			return FindWhitespace( str, 0 );
		}


		/// <summary>
		/// Finds whitespace in string at or after some specified position.
		/// </summary>
		/// <param name="str">string to test.</param>
		/// <param name="pos">initial position.</param>
		/// <returns>position of whitespace, else -1.</returns>
		public static int FindWhitespace( this string str, int pos )
		{
			int result = -1;
			if( !string.IsNullOrEmpty( str ) && pos < str.Length )
			{
				for( int i = pos; result < 0 && i < str.Length; ++i )
					if( char.IsWhiteSpace( str[ i ] ) )
						result = i;
			}
			return result;
		}

		/// <summary>
		/// Force all tags in Html document to be lower case.
		/// </summary>
		/// <param name="html">string containing html.</param>
		/// <returns>string with tags as lower case.</returns>
		public static string ConvertAllTagsToLowerCase( string html )
		{
			var retval = html;
			if( !string.IsNullOrEmpty( retval ) )
			{
				int pos = -1;
				while( ( pos = retval.IndexOf( "<", pos + 1 ) ) >= 0 )
				{
					// Only the tag name is lowercased: the span ends at the first whitespace or
					// '>', so attribute values keep their case. For example, "<A HREF=X>" becomes
					// "<a HREF=X>".
					int endpos = FindWhitespace( retval, pos );
					if( endpos < 0 ) endpos = retval.IndexOf( ">", pos + 1 );
					else endpos = retval.IndexOf( ">", pos + 1 ) < 0 ? endpos : Math.Min( endpos, retval.IndexOf( ">", pos + 1 ) );
					// A '<' with nothing after it to close the span lowercases through the end of
					// the string.
					if( endpos < 0 ) endpos = retval.Length - 1;
					if( endpos >= 0 )
						retval = ToLower( retval, pos, endpos - pos + 1 );
				}
			}
			return retval;
		}


		/// <summary>
		/// Removes all text before the specified flag.
		/// </summary>
		/// <param name="str">string to process.</param>
		/// <param name="flag">flag which indicates the beginning of the target region.</param>
		/// <returns>new string with flag at first character in string.</returns>
		public static string RemoveAllTextBefore( this string str, string flag )
		{
			string result = str;
			if( !string.IsNullOrEmpty( result ) && !string.IsNullOrEmpty( flag ) )
			{
				int pos = result.IndexOf( flag );
				if( pos >= 0 )
					result = result.Remove( 0, pos );
			}
			return result;
		}


		/// <summary>
		/// Generates the ending tag corresponding to a specified tag.
		/// </summary>
		/// <param name="tag">the tag.</param>
		/// <returns>string with ending tag.</returns>
		private static string EndingTag( string tag )
		{
			// Simple algorithm for now: prepend "/" to the tag name.
			var result = tag;
			if( result != null )
				result = @"/" + tag;
			return result;
		}


		/// <summary>
		/// Removes an html tag starting at the specified position.
		/// </summary>
		/// <param name="html">html string containing the tag.</param>
		/// <param name="pos">position where the begin tag starts.</param>
		/// <returns>new string with no tag at the specified position.</returns>
		private static string RemoveTag( string html, int pos )
		{
			var result = html;
			if( !string.IsNullOrEmpty( result ) && pos >= 0 && pos < result.Length )
			{
				// The tag is removed through its first '>', or through the end of the string if
				// there is none.
				int endpos = result.IndexOf( ">", pos );
				if( endpos < 0 )
					endpos = result.Length - 1;
				result = result.Remove( pos, endpos - pos + 1 );
			}
			return result;
		}


		/// <summary>
		/// Removes all specified tags from an html string.
		/// </summary>
		/// <param name="html">html string presumed to contain the content enclosed by the tag
		/// as well as instances of the tags.</param>
		/// <param name="tag">string which is the begin or ending tag.</param>
		/// <returns>new string with no begin/end tags in the target region.</returns>
		private static string RemoveTags( string html, string tag )
		{
			var result = html;
			if( !string.IsNullOrEmpty( tag ) )
			{
				string beginTag = "<" + tag;
				int pos = 0;
				// RemoveTag shortens the string, so the search resumes at pos, where a tag that
				// now starts there is found too.
				while( ( pos = result.IndexOf( beginTag, pos ) ) >= 0 )
				{
					result = RemoveTag( result, pos );
				}
			}
			return result;
		}


		/// <summary>
		/// Removes all instances of the specific, non-nested tag from an html string.
		/// </summary>
		/// <param name="html">html string with the enclosed content and the instances of the tag.</param>
		/// <returns>new string with properly ordered html tags.</returns>
		/// <remarks>tag name must be specified without bracketing characters: "pre" rather than "&ltpre&gt&lt/pre&gt".</remarks>
		public static string RemoveTagsNonInclusive( string html, string tagName )
		{
			var result = RemoveTags( html, tagName );
			// Closing tags are "</tag", which the first pass does not match because of the '/'.
			result = RemoveTags( result, EndingTag( tagName ) );
			System.Diagnostics.Debug.Assert( result.IndexOf( "<" + tagName ) < 0 );
			System.Diagnostics.Debug.Assert( result.IndexOf( "<" + EndingTag( tagName ) ) < 0 );
			return result;
		}


		/// <summary>
		/// Brings Html into a consistent format, where limitations are possible.
		/// </summary>
		/// <remarks>
		/// This can be really perverse especially where html contains javascript and stylesheets.
		/// </remarks>
		public static string NormalizeHtml( string html )
		{
			var normalForm = html;
			if( !string.IsNullOrEmpty( html ) )
			{
				// Lowercasing comes first so that the case-sensitive searches for "<html" and
				// "pre" below also find uppercase tags.
				normalForm = ConvertAllTagsToLowerCase( normalForm );
				normalForm = RemoveAllTextBefore( normalForm, "<html" );
				normalForm = RemoveTagsNonInclusive( normalForm, "pre" );
				normalForm = NormalizeLineEndings( normalForm );
				// Convert any relative local http:// references to absolute references now.
				normalForm = normalForm.Replace( "../", RetrosheetRoot );
			}
			return normalForm;
		}


		public static string ReadFile( string fileName )
		{
			string str = null;
			if( File.Exists( fileName ) )
			{
				// The file is decoded as UTF-8.
				Trace.WriteLine( string.Format( "Reading {0}", fileName ) );
				str = File.ReadAllText( fileName, System.Text.Encoding.UTF8 );
			}
			return str;
		}


		public static bool WriteFile( string fileName, string fileContent )
		{
			string path = Path.GetDirectoryName( fileName );
			if( !Directory.Exists( path ) )
			{
				Directory.CreateDirectory( path );
			}
			// The default StreamWriter writes UTF-8 and overwrites any existing file.
			using( var writer = new StreamWriter( fileName ) )
			{
				writer.Write( fileContent );
			}
			return true;
		}

		public static string TransformUrl( string url )
		{
			// The scheme becomes a drive root and slashes become directory separators, so each URL
			// maps to one file path made of its host and path segments.
			return url.Replace( "https://", @"F:\" ).Replace( "http://", @"F:\" ).Replace( '/', Path.DirectorySeparatorChar );
		}

		public static string ReadUrl( string url, int delayAfter = 50 )
		{
			string str = null;
			string fileName = TransformUrl( url );
			// A cached file is returned as stored; it was normalized before it was written, so it
			// is not normalized again.
			if( File.Exists( fileName ) )
			{
				str = ReadFile( fileName );
			}
			else
			{
				Console.WriteLine( "Reading: " + url );
				var wc = new WebClient();
				wc.CachePolicy = new RequestCachePolicy( RequestCacheLevel.Reload );
				using( var sr = new StreamReader( wc.OpenRead( url ), System.Text.Encoding.GetEncoding("utf-8") ) )
				{
					str = NormalizeHtml( sr.ReadToEnd() );
				}
				// The pause happens only after a network fetch, so cache hits are not slowed down.
				System.Threading.Thread.Sleep( delayAfter );   // Be nice!
				// The prefix check is made on a lowercased copy; the cache file name was already
				// worked out from the original URL.
				url = url.ToLower();
				// Only pages under the two roots are cached; any other URL is fetched again on
				// every call.
				if( url.StartsWith( RetrosheetRoot.ToLower() ) || url.StartsWith( QuaviTorHistoryRoot.ToLower() ) )
				{
					WriteFile( fileName, str );
				}
			}
			return str;
		}

		public static string FormatTimeSpan( TimeSpan span )
		{
			// For example, 1 day 2 h 5 min gives "1:02:05", and 3 h 5 min gives "3:05"; seconds
			// are always dropped.
			return span.Days > 0
			       ? span.Days.ToString() + ":" + span.Hours.ToString( "D2" ) + ":" + span.Minutes.ToString( "D2" )
				   : span.Hours.ToString() + ":" + span.Minutes.ToString( "D2" );
		}

		public static string CommaFormat( int num )
		{
			return num.ToString( "N0" );
		}

		public static string PctFormat( double num )
		{
			string zeroOrOne = num.ToString( "F3" );
			// The leading zero is dropped as in batting averages; for example, 0.3456 gives ".346"
			// and 1 gives "1.000".
			return zeroOrOne.StartsWith( "0." ) ? zeroOrOne.Substring( 1 ) : zeroOrOne;
		}

		public static string GetAcronym( string str )
		{
			var sb = new StringBuilder();
			if( !string.IsNullOrWhiteSpace( str ) )
			{
				var words = SquishWhitespace( str ).Split( ' ' );
				foreach( var word in words )
				{
					// SquishWhitespace leaves no empty words, so word[0] always exists.
					sb.Append( word[ 0 ].ToString().ToUpper() );
				}
			}
			return sb.ToString();
		}


		public static string RetrosheetCredit()
		{
			var sb = new StringBuilder();
			sb.AppendLine( "<p><hr>" );
			sb.AppendLine( "<p><i>Data courtesy of <b><a href=http://www.retrosheet.org>Retrosheet</a></b></i>" );
			return sb.ToString();
		}


		public static Month GetMonth( string monthName )
		{
			System.Diagnostics.Debug.Assert( Enum.IsDefined( typeof( Month ), monthName ) );
			// Enum.Parse also accepts numeric strings such as "4" and throws on a name it does not
			// know.
			return (Month) Enum.Parse( typeof( Month ), monthName, true );
		}


		public static Month GetBaseballMonth( string monthName )
		{
			System.Diagnostics.Debug.Assert( Enum.IsDefined( typeof( Month ), monthName ) );
			var month = (Month) Enum.Parse( typeof( Month ), monthName, true );
			// Months outside the season are clamped to its ends; for example, March gives April
			// and November gives September.
			return (Month) Math.Max( 4, Math.Min( (int) month, 9 ) ); // Clip to Apr-Sep.
		}


		public static string MonthName( Month month )
		{
			return (int) month >= 1 && (int) month <= 12 ? month.ToString() : string.Empty;
		}


		public static string HtmlHeader( string title )
		{
			var sb = new StringBuilder();
			sb.AppendLine( "<html>" );
			sb.AppendLine( "<link rel=stylesheet type=text/css href=/ad.css>" );
			sb.AppendLine( "<title>" + title + "</title>" );
			sb.AppendLine( "<body class=content>" );
			sb.AppendLine( "<p><br><font class=header>" + title + "</font>" );
			return sb.ToString();
		}


		public static string HtmlFooter()
		{
			var sb = new StringBuilder();
			sb.AppendLine( "</body>" );
			sb.AppendLine( "</html>" );
			return sb.ToString();
		}


		/// <summary>
		/// Converts a number to an ordinal number, ie, adds 'st', 'nd', 'rd' or 'th'.
		/// </summary>
		/// <remarks>This is based on English style rules.</remarks>
		public static string NumberOrdinal( int num )
		{
			var sb = new StringBuilder();
			// For example, -3 gives "Negative 3rd".
			if( num < 0 )
			{
				sb.Append( "Negative " );
				num *= -1;
			}
			sb.Append( num.ToString() );
			// 11, 12 and 13 take "th" despite their last digit; for example, 111 gives "111th" and
			// 21 gives "21st".
			switch( num % 10 ) // Last digit:
			{
				case 1: sb.Append( num % 100 == 11 ? "th" : "st" ); break;
				case 2: sb.Append( num % 100 == 12 ? "th" : "nd" ); break;
				case 3: sb.Append( num % 100 == 13 ? "th" : "rd" ); break;
				default: sb.Append( "th" ); break;
			}
			return sb.ToString();
		}


		/// <summary>
		/// Converts an integer to words (as string).
		/// </summary>
		/// <param name="number">the number to convert.</param>
		/// <returns>the number in words.</returns>
		public static string NumberAsWords( int number )
		{
			var words = string.Empty;
			if( number > 0 )
			{
				#region words variable to hold the word version of numbers

				// Each pass handles the largest remaining group, so the words come out in
				// descending order; for example, 1234 gives "one thousand, two hundred
				// thirty-four".
				while( number > 0 )
				{
					if( words.Length > 0 )
						words += " ";

					if( number < 10 )
					{
						words += units[ number - 1 ];
						number = 0;
					}
					else if( number < 20 )
					{
						words += teens[ number - 10 ];
						number = 0;
					}
					else if( number < 100 )
					{
						int up = number / 10;
						words += decades[ up - 2 ];
						// Subtracting the tens leaves only the unit, which is joined with a
						// hyphen; for example, 47 gives "forty-seven".
						number -= 10 * up;
						if( number > 0 )
							words += "-" + units[ number - 1 ];
						number = 0;
					}
					else if( number < 1000 )
					{
						// computing hundred.
						int up = number / 100;
						words += units[ up - 1 ] + " hundred";
						// The remainder below 100 is left for the next pass, so 305 becomes "three
						// hundred five" with no "and".
						number -= 100 * up;
					}
					else if( number < 1000000 )
					{
						// computing thousand.
						int up = number / 1000;
						// The leading group is worded recursively, so 250000 gives "two hundred
						// fifty thousand".
						words += NumberAsWords( up ) + " thousand";
						number -= 1000 * up;
						if( number > 0 ) words += ",";
					}
					else if( number < 1000000000 )
					{
						// computing million.
						int up = number / 1000000;
						words += NumberAsWords( up ) + " million";
						number -= 1000000 * up;
						if( number > 0 ) words += ",";
					}
					else // 1 billion +
					{
						// computing billion.
						int up = number / 1000000000;
						words += NumberAsWords( up ) + " billion";
						number -= 1000000000 * up;
						if( number > 0 ) words += ",";
					}
				}

				#endregion
			}
			else if( number == 0 )
			{
				words = "zero";
			}
			else if( number < 0 )
			{
				// The sign is moved into the words; a value with no positive counterpart cannot go
				// through this branch.
				words = "negative " + NumberAsWords( -number );
			}
			return words;
		}


		/// <summary>
		/// converts an integer to words as string as an ordinal number.
		/// </summary>
		/// <param name="number">the number to convert.</param>
		/// <returns>if number is positive, then returns an ordinal number.</returns>
		public static string NumberAsWordsOrdinal( int number )
		{
			var words = string.Empty;
			if( number > 0 )
			{
				#region words variable to hold the word version of numbers

				while( number > 0 )
				{
					if( words.Length > 0 )
						words += " ";

					if( number < 10 )
					{
						words += unitOrdinals[ number - 1 ];
						number = 0;
					}
					else if( number < 20 )
					{
						words += teenOrdinals[ number - 10 ];
						number = 0;
					}
					else if( number < 100 )
					{
						int up = number / 10;
						number -= 10 * up;
						// Only the last word takes the ordinal form; for example, 20 gives
						// "twentieth" and 21 gives "twenty-first".
						words += number > 0 ? decades[ up - 2 ] : decadeOrdinals[ up - 2 ];
						if( number > 0 )
							words += "-" + unitOrdinals[ number - 1 ];
						number = 0;
					}
					else if( number < 1000 )
					{
						// computing hundred.
						int up = number / 100;
						words += units[ up - 1 ] + " hundred";
						number -= 100 * up;
						// A round hundred ends the number, so "th" is added here; for example, 300
						// gives "three hundredth".
						if( number == 0 ) words += "th";
					}
					else if( number < 1000000 )
					{
						// computing thousand.
						int up = number / 1000;
						// The leading groups stay cardinal; for example, 2005 gives "two thousand,
						// fifth".
						words += NumberAsWords( up ) + " thousand";
						number -= 1000 * up;
						if( number > 0 ) words += ",";
						else words += "th";
					}
					else if( number < 1000000000 )
					{
						// computing million.
						int up = number / 1000000;
						words += NumberAsWords( up ) + " million";
						number -= 1000000 * up;
						if( number > 0 ) words += ",";
						else words += "th";
					}
					else // 1 billion +
					{
						// computing billion.
						int up = number / 1000000000;
						words += NumberAsWords( up ) + " billion";
						number -= 1000000000 * up;
						if( number > 0 ) words += ",";
						else words += "th";
					}
				}

				#endregion
			}
			else if( number == 0 )
			{
				words = "zeroth";
			}
			else if( number < 0 )
			{
				// Negative numbers get cardinal words, not ordinals.
				words = "negative " + NumberAsWords( -number );
			}
			return words;
		}

		#region Html table utilities

		public static string TableDatumHeader( Alignment align, string datum, string separator )
		{
			var sb = new StringBuilder();
			sb.Append( "<th align=" + align.ToString().ToLower() + ">" );
			sb.Append( datum + "</th>" + separator ?? string.Empty );
			return sb.ToString();
		}

		public static string TableDatumHeader( Alignment align, string datum )
		{
			return TableDatumHeader( align, datum, string.Empty );
		}

		public static string CreateTableDatum( Alignment align, string datum, string separator, bool bold )
		{
			var sb = new StringBuilder();
			sb.Append( "<td align=" + align.ToString().ToLower() + ">" );
			sb.Append( ( bold ? "<b>" : string.Empty ) + datum + ( bold ? "</b>" : string.Empty ) );
			sb.Append( "</td>" + separator ?? string.Empty );
			return sb.ToString();
		}

		public static string CreateTableDatum( Alignment align, string datum, string sep )
		{
			return CreateTableDatum( align, datum, sep, false );
		}

		public static string CreateTableDatum( Alignment align, string datum )
		{
			return CreateTableDatum( align, datum, string.Empty, false );
		}


		/// <summary>
		/// Creates an HTML table row by concatenating data with separator.
		/// </summary>
		public static string TableRow( IEnumerable<string> data, string separator, Color bgcolor, string id = null )
		{
			// The plain row is built first and bgcolor is then added to its "<tr" tag.
			var result = TableRow( data, separator, id );
			// White is the page default, so no attribute is written for it.
			return bgcolor == Color.White ? result : result.Replace( "<tr", "<tr bgcolor=" + HtmlColor( bgcolor ) );
		}


		/// <summary>
		/// Creates an HTML table row.
		/// </summary>
		/// <param name="row">row number.</param>
		public static string TableRow( IEnumerable<string> data, string separator, int row, string id = null )
		{
			// Rows alternate between white and light gray by row number; even rows are white.
			return TableRow( data, separator, _colors[ row % _colors.Count ], id );
		}


		/// <summary>
		/// Creates an HTML table row with string concatenation.
		/// </summary>
		public static string TableRow( IEnumerable<string> data, string separator = "", string id = null )
		{
			// The separator goes between cells and around the content, and one more is added after
			// "</tr>".
			var result = Tag( "tr", string.Join( separator ?? string.Empty, data.ToArray() ), separator ) + separator;
			if( id != null )
			{
				// This inserts the id into every "<tr" in the result, including any in the cell
				// content.
				result = result.Replace( "<tr", "<tr id=\"" + id + "\"" );
			}
			return result;
		}


		/// <summary>
		/// Tags the string of data enclosed with separator with a begin/end tag pair.
		/// </summary>
		public static string Tag( string tag, string data, string separator )
		{
			var sb = new StringBuilder();
			sb.Append( "<" + tag + ">" + separator ?? string.Empty );
			sb.Append( data + separator ?? string.Empty );
			sb.Append( "</" + tag + ">" );
			return sb.ToString();
		}


		/// <summary>
		/// Tags the string with a begin/end tag pair.
		/// </summary>
		public static string Tag( string tag, string data )
		{
			return Tag( tag, data, string.Empty );
		}


		/// <summary>
		/// Creates a Html hyperlink.
		/// </summary>
		public static string Hyperlink( string url, string text )
		{
			// Retrosheet player links are rewritten to local player pages where the
			// cross-reference has an entry.
			return "<a href=" + SubstituteUrl( url ) + ">" + text + "</a>";
		}

		#endregion

		#region Miscellaneous generic utility functions

		/// <summary>
		/// Swaps two arbitrary values.
		/// </summary>
		public static void Swap<T>( ref T x, ref T y )
		{
			T tmp = x;
			x = y;
			y = tmp;
		}


		/// <summary>
		/// Sounds a beep and displays exception on the console to warn of some programming error.
		/// </summary>
		public static bool HandleException( Exception ex )
		{
			var result = false;
			var fcolor = Console.ForegroundColor;
			Console.ForegroundColor = ConsoleColor.Red;
			Console.Beep();
			Console.WriteLine( ex.Message );
			Console.WriteLine( ex.StackTrace );
			Console.ForegroundColor = fcolor;
			return result;
		}


		/// <summary>
		/// Writes a collection of lists to a CSV file with optional header row.
		/// </summary>
		/// <param name="fileName">target CSV file name.</param>
		/// <param name="lists">collection of column lists.</param>
		/// <param name="headers">optional collection of header labels (one per column, default is null).  If specified, Count must be >= each list.</param>
		/// <returns>true if success.</returns>
		public static bool WriteCsv( string fileName, ICollection<IList> lists, ICollection<string> headers = null )
		{
			Debug.Assert( fileName != null );
			Debug.Assert( lists != null );
			bool retval = false;
			using( var writer = new StreamWriter( fileName ) )
			{
				retval = WriteCsv( writer, lists, headers );
			}
			return retval;
		}

		/// <summary>
		/// Writes a collection of lists to a CSV file with optional header row.
		/// </summary>
		/// <param name="sw">target CSV file StreamWriter.</param>
		/// <param name="lists">collection of column lists.</param>
		/// <param name="headers">collection of header labels (one per column, default is null).  If specified, Count must be >= each list.</param>
		/// <returns>true if success.</returns>
		public static bool WriteCsv( StreamWriter sw, ICollection<IList> lists, ICollection<string> headers = null )
		{
			Debug.Assert( sw != null );
			Debug.Assert( lists != null );
			bool first;
			if( headers != null )
			{
				first = true;
				foreach( var header in headers )
				{
					if( !first ) sw.Write( @"," );
					sw.Write( @"""" );
					sw.Write( header );
					sw.Write( @"""" );
					first = false;
				}
				sw.WriteLine();
			}
			// Rows run to the longest list, and shorter lists leave empty cells; with no lists at
			// all, Max throws.
			int max = lists.Max( list => list.Count );
			for( int row = 0; row < max; ++row )
			{
				// Rows are separated by line breaks, so the last row has none after it.
				if( row > 0 )
				{
					sw.WriteLine();
				}
				first = true;
				foreach( var list in lists )
				{
					if( !first )
					{
						sw.Write( @"," );
					}
					if( row < list.Count )
					{
						var item = list[ row ];
						if( item != null )
						{
							// Only string values are quoted, so numbers stay numeric when the file
							// is opened as a spreadsheet.
							if( item is string ) sw.Write( @"""" );
							sw.Write( item );
							if( item is string ) sw.Write( @"""" );
						}
					}
					first = false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets a map from retrosheet player ID to QuaviTorPlayerID.
		/// </summary>
		public static Dictionary<string,string> RetrosheetToQuaviTorXref
		{
			// The file is read on first use and then reused for the rest of the process.
			get { return _retrosheetToQuaviTorXref ?? ( _retrosheetToQuaviTorXref = ReadRetrosheetToQuaviTorXref() ); }
		}

		/// <summary>
		/// Reads QuaviTor cgi data with retrosheet to QuaviTor player ID xref.
		/// </summary>
		private static Dictionary<string,string> ReadRetrosheetToQuaviTorXref()
		{
			string fileName = Path.Combine( @"F:\www.QuaviTor.com\writecache\cgi-bin", "IdXref.txt" );
			var xref = new Dictionary<string, string>();
			using( var sr = new StreamReader( fileName ) )
			{
				var lines =
					sr.ReadToEnd().Replace( "\r\n", "\n" ).Split( new [] { '\n' } ).Where( line => line.Length > 0 );
				foreach( var line in lines )
				{
					var fields = line.Split( new[] { ',' } );
					// Each line reads as "<QuaviTor id>,<Retrosheet id>"; the map goes from field
					// 1 to field 0, and lines with an empty field 1 are skipped.
					if( !string.IsNullOrEmpty( fields[ 1 ] ) )
					{
						// On a duplicate Retrosheet id the first mapping is kept.
						if( xref.ContainsKey( fields[ 1 ] ) )
						{
							System.Diagnostics.Debug.Assert( false );
						}
						else 
						{
							xref[ fields[ 1 ] ] = fields[ 0 ];
						}
					}
				}
			}
			return xref;
		}

		public static string GetQuaviTorInternalLink( string id )
		{
			return string.Format( "/players/{0}.html", id );
		}

		/// <summary>
		/// Substitutes all Retrosheet references in the text with QuaviTor references where available.
		/// </summary>
		public static string SubstituteLinks( string text )
		{
			var lookahead = "/P";
			var result = text;
			// Look for '../P'.
			for( int begin = 0; ( begin = result.IndexOf( RetrosheetRoot, begin ) ) >= 0; ++begin )
			{
				if( result.Substring( begin + RetrosheetRoot.Length + 1, lookahead.Length ) == lookahead )
				{
					// If found extract target as from lookahead to next '"'.
					int start = begin;
					// The URL runs up to the next double quote, so it must be inside a quoted
					// attribute.
					int end = result.IndexOf( "\"", start );
					var url = result.Substring( start, end - start );
					var substitute = SubstituteUrl( url );
					// If found in map, substitute.
					if( url != substitute )
					{
						result = result.Remove( start, end - start ).Insert( start, substitute );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Substitutes in url Retrosheet references for QuaviTor references where available, otherwise url is returned unchanged.
		/// </summary>
		public static string SubstituteUrl( string url )
		{
			var lookahead = "/P";
			var substitute = url;
			// If found in retrosheet root and begins with "<retrosheetroot/P..." substitute for QuaviTor internal link else.
			if(     url.StartsWith( RetrosheetRoot ) 
				 && url.Substring( RetrosheetRoot.Length + 1, lookahead.Length ) == lookahead )
			{
				// Look for <BeginReference>.htm with <BeginReference> starting at length of root and continuing to '.html' (exclusive).
				var begin = RetrosheetRoot.Length + 3;
				var end = url.IndexOf( ".htm" );
				var retrosheetWebsiteRef = url.Substring( begin, end - begin );
				// Find the corresponding reverse lookup key into map, and if found return corresponding valule
				// from map substituting the <localref>.htm as before for the root; else return nothing.
				if( RetrosheetToQuaviTorXref.ContainsKey( retrosheetWebsiteRef ) )
				{
					substitute = GetQuaviTorInternalLink( RetrosheetToQuaviTorXref[ retrosheetWebsiteRef ] );
				}
			}
			return substitute;
		}

	    #endregion

		public static T Convert<T>( this object obj, T defaultValue = default( T ) ) where T : IConvertible
		{
			T result = defaultValue;
			if( obj != null )
			{
				// ChangeType uses the current culture and throws when the value cannot be
				// converted; only null gives the default.
				result = (T) System.Convert.ChangeType( obj, typeof( T ) );
			}
			return result;
		}

		public static IList<string> GetWords( string text )
		{
			var words = SquishWhitespace( text ).Trim().Split( ' ' ).ToList();
			// In certain cases, stusff like player body text contains spaces after comma, etc, so loop over each word and insure each is
			// trimmed and does not have zero-length.
			return words.Select( s => s.Trim() ).Where( s => s.Length > 0 ).ToList();
		}

		/// <summary>
		/// Copies properties of <paramref name="source"/> to <paramref name="destination"/>, assuming
		/// compatible types and tolerating methods and fields oof source missing in destination.
		/// </summary>
		public static void CopyProperties( this object source, object destination )
		{
			// If either the source, or destination is null, throw
			if( source == null || destination == null )
				throw new Exception( "Source or/and Destination Objects are null" );

			// Getting the Types of the objects
			Type typeDest = destination.GetType();
			Type typeSrc = source.GetType();

			// Iterate the Properties of the source instance and  
			// populate their destination counterparts  
			var srcProps = typeSrc.GetProperties();
			foreach( var srcProp in srcProps )
			{
				PropertyInfo targetProperty = null;
				object nullableSourceValue = null;
				if( !srcProp.CanRead )
				{
					continue;
				}
				else if(    (      null != ( targetProperty = typeDest.GetProperty( srcProp.Name ) ) 
				             && targetProperty.CanWrite 
				             && ( targetProperty.GetSetMethod( true ) == null || !targetProperty.GetSetMethod( true ).IsPrivate ) 
				             && ( targetProperty.GetSetMethod( true ).Attributes & MethodAttributes.Static ) == 0 
							 && targetProperty.PropertyType.IsAssignableFrom( srcProp.PropertyType ) 
							 && ( !typeSrc.IsByRef || null != ( nullableSourceValue = srcProp.GetValue( source, null ) )  ) )
				)
				{
					targetProperty.SetValue( destination, srcProp.GetValue( source, null ), null );
				}
			}
		}


		/// <summary>
		/// Formats integer as comma-separated string.
		/// </summary>
		public static string Format( this Int32 number )
		{
			return number.ToString( "N0" );
		}


		/// <summary>
		/// Formats integer as comma-separated string.
		/// </summary>
		public static string Format( this Int64 number )
		{
			return number.ToString( "N0" );
		}


		/// <summary>
		/// Formats floating point number as a string with requested decimals.
		/// </summary>
		/// <param name="number">the number.</param>
		/// <param name="decimals">number of decimals.</param>
		public static string Format( this float number, int decimals = 3 )
		{
			// "N" formatting adds group separators; for example, 1234.5f with 2 decimals gives
			// "1,234.50" in an English culture.
			return number.ToString( "N" + decimals );
		}


		/// <summary>
		/// Formats floating point number as a string with requested decimals.
		/// </summary>
		/// <param name="number">the number.</param>
		/// <param name="decimals">number of decimals.</param>
		public static string Format( this double number, int decimals = 3 )
		{
			return number.ToString( "N" + decimals );
		}

	    public static string GenerateCalendarHtml( int year, Func<DateTime, string> getUrl, Func<DateTime, string> getTitle, int monthsPerRow = 4 )
		{
			var sb = new StringBuilder();
			var cal = GetCalendar( year );
			int monthCount = cal.GetLength( 0 );
			int weekCount = cal.GetLength( 1 );
			int dayCount = cal.GetLength( 2 );
			// monthsPerRow is clamped to 1..12, so every month always gets a cell.
			monthsPerRow = Math.Max( 1, Math.Min( monthCount, monthsPerRow ) );
			sb.AppendLine( @"<table border=""1"" height=""137"">" );
			// The year heading spans one full row of months.
			sb.AppendLine( string.Format( @"<tr><td colspan={0} bgcolor=""#D9D0B3"" align=""center"">{1}</td></tr>", monthsPerRow, year ) );
			for( int month = 0; month < monthCount; month += monthsPerRow )
			{
				sb.AppendLine( @"<tr>" );
				for( int j = 0; j < monthsPerRow && month + j < monthCount; ++j )
				{
					var date = new DateTime( year, 1 + month + j, 1 );
					sb.Append( @"<td align=center height=8 bgcolor=#993333>" );
					sb.AppendLine( string.Format( @"<p align=center><font color=white size=2 face=Arial><b>{0}</b></font></td>", date.ToString( "MMMM" ) ) );
				}
				sb.AppendLine( "</tr>" );
				sb.AppendLine( "<tr>" );
				for( int j = 0; j < monthsPerRow && month + j < monthCount; ++j )
				{
					sb.AppendLine( @"<td align=""center"" height=""72"" style=""border-style: solid"" bgcolor=""#D9D0B3"">" );
					sb.AppendLine( "<table font size=-1>" );
					int currMonth = month + j;
					for( int week = 0; week < weekCount; ++week )
					{
						sb.Append( "<tr align=right>" );
						for( int day = 0; day < dayCount; ++day )
						{
							sb.Append( @"<td" );
							int dayOfMonth = cal[ currMonth, week, day ];
							// Zero marks a calendar cell that has no date.
							if( dayOfMonth > 0 )
							{
								var date = new DateTime( year, currMonth + 1, dayOfMonth );
								// The callbacks are optional; without a URL the day is shown as
								// plain text, and without a title there is no tooltip.
								var url = getUrl == null ? null : getUrl( date );
								var title = getTitle == null ? null : getTitle( date );
								if( title != null ) sb.AppendFormat( " title=\"{0}\"", title );
								sb.Append( ">" );
								sb.Append( @"<font size=-2>" );
								sb.Append( url == null ? string.Empty : string.Format( "<a href={0}>", url ) );
								sb.Append( dayOfMonth );
								sb.Append( url == null ? string.Empty : "</a>" );
								sb.Append( "</font>" );
							}
							else
							{
								sb.Append( ">" );
							}
							sb.Append( @"</td>" );
						}
						sb.AppendLine( "</tr>" );
					}
					sb.AppendLine( "</table>" );
					sb.AppendLine( "</td>" );
				}
				sb.AppendLine( "</tr>" );
			}
			sb.AppendLine( @"</table>" );
			return sb.ToString();
		}

		private static readonly string[] units = 
			{ 
				"one", "two", "three", "four", "five", "six", "seven", "eight", "nine" 
			};

		private static readonly string[] teens = 
			{ 
				"ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" 
			};

		private static readonly string[] decades = 
			{ 
				"twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" 
			};

		private static readonly string[] unitOrdinals = 
			{ 
				"first", "second", "third", "fourth", "fifth", "sixth", "seventh", "eighth", "ninth" 
			};

		private static readonly string[] teenOrdinals = 
			{ 
				"tenth", "eleventh", "twelfth", "thirteenth", "fourteenth", "fifteenth", "sixteenth", "seventeenth", "eighteenth", "nineteenth" 
			};

		private static readonly string[] decadeOrdinals = 
			{ 
				"twentieth", "thirtieth", "fortieth", "fiftieth", "sixtieth", "seventieth", "eightieth", "ninetieth" 
			};

		private static List<Color> _colors = new List<Color>{ Color.White, Color.LightGray };
		private static Dictionary<string, string> _retrosheetToQuaviTorXref = null;
	    private static readonly int MonthsPerYear = 12;
	    private static readonly int DaysPerWeek = 7;
	    private static readonly int MaxWeeksPerMonth = 6;

		/// <summary>
		/// Gets calendar by year as structure normalized over multiple months and weeks.
		/// </summary>
		private static int[,,] GetCalendar( int year )
		{
			var starts = new DateTime( year, 1, 1 );
			// Every day of the year is visited once, leap days included.
			var ends = new DateTime( year, 12, DateTime.DaysInMonth( year, 12 ) );

			// Create calendar as matrix for <= 12 months, <= 6 weeks, 7 days.
			var cal = new int[ MonthsPerYear, MaxWeeksPerMonth, DaysPerWeek ];

			for( var currDate = starts; currDate <= ends; currDate = currDate.AddDays( 1 ) )
			{
				// The column is the weekday, with Sunday first; cells never written keep their
				// default of 0, which the renderer shows as blank.
				cal[ currDate.Month - 1, GetWeekOfMonth( currDate ), (int) currDate.DayOfWeek ] = currDate.Day;
			}
			return cal;
		}

		private static int GetWeekOfMonth( DateTime date )
		{
			// Determine the first day of the first week of the month.
			var bom = new DateTime( date.Year, date.Month, 1 );
			var firstDay = (int) bom.DayOfWeek;
			// The row is the week within the month, counted from the weekday of the 1st. For
			// example, when the 1st is a Wednesday (3), the 5th is in row (3 + 4) / 7 = 1. The
			// largest value, (6 + 30) / 7 = 5, still fits the six rows.
			return ( firstDay + date.Day - 1 ) / DaysPerWeek;
		}
	}
}
