using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Reveals TMP text one character at a time by rewriting alpha tags; the text it sets is never read
/// back.
/// </summary>
public class FadingInText : MonoBehaviour
{
	public TMP_Text target;
	
	/// <summary>
	/// At 0.002 s per character a 500-character text takes about one second; a character after
	/// punctuation waits 20 times longer, 0.04 s.
	/// </summary>
	const float SecondsPerCharacter = 0.002f;
	const float FullStopMultiplier = 20.0f;
	const string NextLetterAlpha = "#22";
	const string RestOfTextAlpha = "#01";

	private string finalText;
	private int currentPos;
	private float secondsUntilNext;
	private bool animating;

	private void Start () 
	{
	}
	
	private void Update () 
	{
		if( animating )
		{
			secondsUntilNext -= Time.deltaTime;

			// A long frame can reveal several characters in one update, which keeps the speed
			// independent of frame rate.
			while( secondsUntilNext < 0.0f )
			{
				float secondsPerThisCharacter = SecondsPerCharacter;
				
				++currentPos;
				if( currentPos >= finalText.Length )
				{
					FinishAnimatingText();
					return;
				}

				// Skip over rich text tags
				char thisChar = finalText[currentPos];
				if( thisChar == '<' )
				{
					// Search ahead for the next closing '>'
					int lastClosingIdx = finalText.IndexOf( ">", currentPos );
					// A '<' with no closing '>' gets no skip and is shown as an ordinary
					// character.
					if( lastClosingIdx > 0 )
					{
						currentPos = lastClosingIdx + 1;
						if( currentPos >= finalText.Length )
						{
							FinishAnimatingText();
							return;
						}
					}
				}

				// Determine whether we are waiting a little bit longer on this character
				if( currentPos > 0 )
				{
					char lastChar = finalText[currentPos - 1];

					const string FullStopChars = ".!?;:";

					if( FullStopChars.IndexOf( lastChar ) >= 0 )
					{
						// The pause applies only when the next character is a space, letter or
						// digit, so runs such as "..." or "?!" are not slowed on every mark.
						if( char.IsWhiteSpace( thisChar ) || char.IsLetterOrDigit( thisChar ) )
						{
							secondsPerThisCharacter *= FullStopMultiplier;
						}
					}
				}

				// Include only the current pos..
				string visiblePartText = finalText.Substring( 0, currentPos );
				string hidePartText = finalText.Substring( currentPos );
				// Color tags are removed from the still-hidden part so that their colors do not
				// override the alpha tag applied to it.
				hidePartText = RemoveTagsFromHiddenText( hidePartText );

				// apply alpha for the amount from the next letter and the amount from the rest of the text..
				if( hidePartText.Length > 0 )
				{
					// The next letter is drawn faintly only when the hidden part does not start
					// with a tag.
					if( hidePartText[0] != '<' )
					{
						visiblePartText += "<alpha=" + NextLetterAlpha + ">" + hidePartText[0];
						hidePartText = hidePartText.Substring( 1 );
					}
				}

				target.text = visiblePartText + "<alpha=" + RestOfTextAlpha + ">" + hidePartText;
				
				// Adding instead of assigning keeps the leftover time, so skipped time is not
				// lost.
				secondsUntilNext += secondsPerThisCharacter;
			}
		}
	}

	public bool IsDoneAnimating()
	{
		return ( animating == false );
	}

	public void SkipAnimation()
	{
		FinishAnimatingText();
	}

	private void FinishAnimatingText()
	{
		animating = false;
		target.text = finalText;
	}

	// Animate to make all characters of the new string visible 
	public void ShowText( string newText, bool animate = true )
	{
		if( target == null )
		{
			Debug.LogError( "Target text component not set. Can't display text '" + newText + "'" );
			return;
		}

		finalText = newText;
		// At -1, the first update moves to index 0.
		currentPos = -1;

		const string AlphaColor = "#00";
		
		string hideText = RemoveTagsFromHiddenText( newText );
		// The full text starts at alpha #00, so it already takes its final layout before any
		// character shows.
		target.text = "<alpha=" + AlphaColor + ">" + hideText;
				
		secondsUntilNext = 0.0f;
		animating = true;
	}

	// Remove color tags from the hidden text
	private static string RemoveTagsFromHiddenText( string postText )
	{
		string result = postText;
		// "<color=#f00>" becomes "<=#f00>", which TMP does not read as a color tag.
		result = result.Replace( "<color", "<" );
		result = result.Replace( "</color>", string.Empty );
		return result;
	}
}
