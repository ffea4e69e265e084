/*
 * Keeps one cookie holding how many tokens were issued in an interval and when the first of them
 * was issued, written as "count|time" with the time converted to an epoch value. Load parses it
 * back into a LoopEntry and Save writes one. Callers do the counting and decide the interval.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using Solmeren.IdentityModel.Extensions;
using Microsoft.IdentityModel.Web;

namespace Solmeren.IdentityModel.Web
{
	internal sealed class LoopDetectionCookieManager : CookieManager
	{
		private const string CookieName = "ABCSTSLoop";
		private const char Delimeter = '|';

		public void Delete()
		{
            Delete(CookieName);
		}

		public LoopEntry Load()
		{
            string cookie = Load(CookieName);
			if (!string.IsNullOrEmpty(cookie))
			{
				// Splitting into at most two parts keeps any further '|' in the second part, where
				// the ulong parse then fails. A cookie with no '|' gives one part and is rejected.
				string[] components = cookie.Split(new[] { Delimeter }, 2);
				if (components.Length != 2)
				{
					throw new FormatException("Loop detection cookie invalid format.");
				}
				// TokensIssuedInInterval
				uint issuedTokens;
				if (!uint.TryParse(components[0], out issuedTokens))
				{
					throw new FormatException("Loop detection cookie invalid format.");
				}

				// FirstIssuedTokenTime
				ulong firstIssuedTokenTimeUtc;
				if (!ulong.TryParse(components[1], out firstIssuedTokenTimeUtc))
				{
					throw new FormatException("Loop detection cookie invalid format.");
				}

		        return new LoopEntry(firstIssuedTokenTimeUtc.ToDateTimeFromEpoch(), issuedTokens);
			}
			// A missing or empty cookie means there is no loop state yet.
			return null;
		}

		public void Save(LoopEntry loopEntry)
		{
			if (loopEntry == null) throw new ArgumentNullException("loopEntry");

			string loopEntryCookieContent = loopEntry.TokensIssuedInInterval.ToString(CultureInfo.InvariantCulture) + new string(Delimeter, 1) + loopEntry.FirstIssuedTokenTime.ToEpochTime();
            Save(CookieName, loopEntryCookieContent);
		}

		internal class LoopEntry
		{
		    public LoopEntry(DateTime fistIssuedTokenTime, uint tokensIssuedInInteval)
		    {
		        FirstIssuedTokenTime = fistIssuedTokenTime;
		        TokensIssuedInInterval = tokensIssuedInInteval;
		    }

		    public DateTime FirstIssuedTokenTime { get; private set; }

		    public uint TokensIssuedInInterval { get; private set; }

		    public void IncrementIssuedTokens()
		    {
		        TokensIssuedInInterval++;
		    }
		}
	}
}
